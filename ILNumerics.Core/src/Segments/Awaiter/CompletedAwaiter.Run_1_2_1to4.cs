using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;

namespace ILNumerics.Core.Segments.Awaiter
{
    using Settings = ILNumerics.Settings;
    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter>
    {
        /// <summary>
        /// Helper method to run a computational method asynchronously,
        /// allowing to specify 1 in, 2 out and 1 scalar parameter.
        /// </summary>
        [SecuritySafeCritical]
        public static ILNumerics.RetArray<Out0T> Run_1_2_1<In0T, Out0T, Out1T, Sc0T>(
            ILNumerics.BaseArray<In0T> In0,
            ILNumerics.OutArray<Out1T> Out1,
            Sc0T Sc0,
            Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, ILNumerics.RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] String origMemberName = "", [CallerFilePath] String origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0)
        {
            // shortcut: detect if input array is already available (data are ready)
            if (object.Equals(In0, null) || isReadyScalar(In0))
            {
                // Synchronous path: a null input or a ready scalar runs work on the calling thread
                // and returns its result directly. No awaiter is created and RunCount is not
                // incremented.
                return work((In0?.GetIStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>).AsInArray(), Out1, Sc0);
            };
            //######## Vvvvvvvv  setup async computation  vvvvvvvv ########## 
            int paramsCount = 3 - (object.Equals(Out1, null) ? 1 : 0);
            CompletedAwaiter aw = CompletedAwaiter.Create();
            // Sized by paramsCount, so it must agree with the arguments registered through
            // SetKernelArguments further down.
            aw.Init<Byte, Func<Byte>>(null, null, 0, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            // Caller file, line and member are appended to the work method's name, for example
            // "Foo[Bar.cs,42:Main]". This lets log entries be traced back to the call site.
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            // invocCount is stored on the context so the deferred run can be matched to the call
            // that created it.
            aw.Context.InvocationIdent = invocCount;
            // Runs later, once the input is ready. It reads its storages by position, so its
            // indices depend on the registration order below: input 0 first, then output 0 for the
            // return value and output 1 for Out1.
            aw.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    // The input was registered as a storage, so work gets a RetArray built from it
                    // and not the caller's array object.
                    var in0 = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    // Null when the caller passed no Out1. The null-conditional chain then leaves
                    // Out1Local null, and work gets null for that parameter.
                    var out1 = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    // The cast type must match the value stored in Workload at setup. For a single
                    // scalar that is Sc0 itself, boxed.
                    var Sc = (Sc0T)aw.Workload;
                    // work writes into this local array. Its storage is moved into the registered
                    // Out1 storage after work returns.
                    ILNumerics.Array<Out1T> Out1Local = (ILNumerics.Core.StorageLayer.BaseStorage<Out1T, ILNumerics.Array<Out1T>, ILNumerics.InArray<Out1T>, ILNumerics.OutArray<Out1T>, ILNumerics.RetArray<Out1T>, ILNumerics.Core.StorageLayer.Storage<Out1T>>.Create(out1, true))?.GetLocalArray(false);
                    // The result of work is assigned into the segment storage created at setup.
                    // That segment backs the RetArray already handed to the caller.
                    out0.Assign2(
                        work(in0.AsRetArray(), Out1Local, Sc));

                    // move (i.e. copy the ref into the output storage)
                    if (!object.Equals(Out1Local, null))
                    {
                        // Moves the storage reference that work produced into the caller's Out1
                        // storage. Skipped when no Out1 was requested.
                        out1.Assign3(Out1Local.Storage, false);
                    }
                    // Called only after both outputs are assigned, so anything waiting on this
                    // awaiter sees complete results.
                    aw.OnCompleted();
                }
            };
            // Interlocked, because several threads may set up segments at the same time.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            aw.m_allocateBuffersAction = (a) =>
            {
                // Releases one pending kernel reference per argument slot, so this must stay in
                // step with paramsCount.
                for (int i = 0; i < paramsCount; i++)
                {
                    a.ReleasePendingKernel(false, null);
                }
            };
            // Captured before the input is disposed below if it is volatile. From then on the
            // awaiter refers to the storage, not to In0.
            var input = In0.GetIStorage();
            // false marks an input. This must be the first input registered so the completion
            // action finds it at index 0.
            aw.SetKernelArguments(input, null, false);
            // prepare and return results
            ILNumerics.Core.StorageLayer.Storage<Out0T> newOut = null;
            // The result storage is created now, before any data exist. The caller gets a handle
            // immediately and the deferred work fills it later.
            newOut = newOut.CreateSegmentInternal();
            // Obtained before registration so the same handle is returned whether or not logging
            // is on.
            var retObject = newOut.GetRetArray();
            // First output registered, so it is output 0. Registering Out1 first would swap the
            // two outputs in the completion action.
            aw.SetKernelArguments(newOut, null, true);
            // Registered even when Out1 is null, which keeps the result at index 0 and Out1 at
            // index 1.
            aw.SetKernelArguments(Out1?.GetIStorage(), null, true);
            // Scalars travel as one boxed object, and the completion action unboxes them with the
            // matching type.
            aw.Workload = Sc0;
            (In0 as ILNumerics.Core.Arrays.IVolatile)?.Dispose();
            //######## ^^^^^^^^  SETUP async task TO RETURN  ^^^^^^^^ ########## 
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled)
            {   // must keep alive across binary log generation:
                // Retain and Release bracket the logging so the awaiter is not recycled while the
                // created event is written. Release must stay after ReleasePendingSize.
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
                // Balances the Retain above. Leaving it out would keep the awaiter referenced
                // indefinitely.
                aw.Release();
            }
            else
            {
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
            }
            // Returned before the deferred work has run. Its data become available once the
            // completion action assigns the result.
            return retObject;
        }

        /// <summary>
        /// Helper method to run a computational method asynchronously,
        /// allowing to specify 1 in, 2 out and 2 scalar parameters.
        /// </summary>
        [SecuritySafeCritical]
        public static ILNumerics.RetArray<Out0T> Run_1_2_2<In0T, Out0T, Out1T, Sc0T, Sc1T>(
            ILNumerics.BaseArray<In0T> In0,
            ILNumerics.OutArray<Out1T> Out1,
            Sc0T Sc0, Sc1T Sc1,
            Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, ILNumerics.RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] String origMemberName = "", [CallerFilePath] String origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0)
        {
            // shortcut: detect if input array is already available (data are ready)
            if (object.Equals(In0, null) || isReadyScalar(In0))
            {
                return work((In0?.GetIStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>).AsInArray(), Out1, Sc0, Sc1);
            };
            //######## Vvvvvvvv  setup async computation  vvvvvvvv ########## 
            int paramsCount = 3 - (object.Equals(Out1, null) ? 1 : 0);
            CompletedAwaiter aw = CompletedAwaiter.Create();
            aw.Init<Byte, Func<Byte>>(null, null, 0, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;
            // Indices follow the registration order: input 0, then outputs 0 and 1.
            aw.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var in0 = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var out1 = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    // The cast must match the tuple (Sc0, Sc1) stored in Workload at setup. A
                    // different element order or type fails the unboxing.
                    var Sc = ((Sc0T, Sc1T))aw.Workload;
                    ILNumerics.Array<Out1T> Out1Local = (ILNumerics.Core.StorageLayer.BaseStorage<Out1T, ILNumerics.Array<Out1T>, ILNumerics.InArray<Out1T>, ILNumerics.OutArray<Out1T>, ILNumerics.RetArray<Out1T>, ILNumerics.Core.StorageLayer.Storage<Out1T>>.Create(out1, true))?.GetLocalArray(false);
                    // The result is assigned into the segment already returned to the caller.
                    out0.Assign2(
                        work(in0.AsRetArray(), Out1Local, Sc.Item1, Sc.Item2));

                    // move (i.e. copy the ref into the output storage)
                    if (!object.Equals(Out1Local, null))
                    {
                        // Moves work's Out1 storage into the caller's Out1 storage, only when Out1
                        // was given.
                        out1.Assign3(Out1Local.Storage, false);
                    }
                    aw.OnCompleted();
                }
            };
            // Interlocked for concurrent setups.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            aw.m_allocateBuffersAction = (a) =>
            {
                for (int i = 0; i < paramsCount; i++)
                {
                    a.ReleasePendingKernel(false, null);
                }
            };
            var input = In0.GetIStorage();
            aw.SetKernelArguments(input, null, false);
            // prepare and return results
            ILNumerics.Core.StorageLayer.Storage<Out0T> newOut = null;
            newOut = newOut.CreateSegmentInternal();
            var retObject = newOut.GetRetArray();
            // Output 0 must be registered before Out1.
            aw.SetKernelArguments(newOut, null, true);
            aw.SetKernelArguments(Out1?.GetIStorage(), null, true);
            // Packed as a value tuple. Item1 and Item2 are unpacked in the same order in the
            // completion action.
            aw.Workload = (Sc0, Sc1);
            (In0 as ILNumerics.Core.Arrays.IVolatile)?.Dispose();
            //######## ^^^^^^^^  SETUP async task TO RETURN  ^^^^^^^^ ########## 
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled)
            {   // must keep alive across binary log generation:
                // Kept alive while the created event is logged, and balanced by the Release below.
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
            }
            return retObject;
        }

        /// <summary>
        /// Helper method to run a computational method asynchronously,
        /// allowing to specify 1 in, 2 out and 3 scalar parameters.
        /// </summary>
        [SecuritySafeCritical]
        public static ILNumerics.RetArray<Out0T> Run_1_2_3<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T>(
            ILNumerics.BaseArray<In0T> In0,
            ILNumerics.OutArray<Out1T> Out1,
            Sc0T Sc0, Sc1T Sc1, Sc2T Sc2,
            Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, ILNumerics.RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] String origMemberName = "", [CallerFilePath] String origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0)
        {
            // shortcut: detect if input array is already available (data are ready)
            if (object.Equals(In0, null) || isReadyScalar(In0))
            {
                return work((In0?.GetIStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>).AsInArray(), Out1, Sc0, Sc1, Sc2);
            };
            //######## Vvvvvvvv  setup async computation  vvvvvvvv ########## 
            int paramsCount = 3 - (object.Equals(Out1, null) ? 1 : 0);
            CompletedAwaiter aw = CompletedAwaiter.Create();
            aw.Init<Byte, Func<Byte>>(null, null, 0, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;
            // Indices follow the registration order: input 0, outputs 0 and 1.
            aw.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var in0 = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var out1 = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    // Must match the tuple (Sc0, Sc1, Sc2) stored in Workload.
                    var Sc = ((Sc0T, Sc1T, Sc2T))aw.Workload;
                    ILNumerics.Array<Out1T> Out1Local = (ILNumerics.Core.StorageLayer.BaseStorage<Out1T, ILNumerics.Array<Out1T>, ILNumerics.InArray<Out1T>, ILNumerics.OutArray<Out1T>, ILNumerics.RetArray<Out1T>, ILNumerics.Core.StorageLayer.Storage<Out1T>>.Create(out1, true))?.GetLocalArray(false);
                    out0.Assign2(
                        work(in0.AsRetArray(), Out1Local, Sc.Item1, Sc.Item2, Sc.Item3));

                    // move (i.e. copy the ref into the output storage)
                    if (!object.Equals(Out1Local, null))
                    {
                        // Moves work's Out1 storage into the caller's Out1 storage, only when Out1
                        // was given.
                        out1.Assign3(Out1Local.Storage, false);
                    }
                    aw.OnCompleted();
                }
            };
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            aw.m_allocateBuffersAction = (a) =>
            {
                for (int i = 0; i < paramsCount; i++)
                {
                    a.ReleasePendingKernel(false, null);
                }
            };
            var input = In0.GetIStorage();
            aw.SetKernelArguments(input, null, false);
            // prepare and return results
            ILNumerics.Core.StorageLayer.Storage<Out0T> newOut = null;
            newOut = newOut.CreateSegmentInternal();
            var retObject = newOut.GetRetArray();
            // Output 0 must be registered before Out1.
            aw.SetKernelArguments(newOut, null, true);
            aw.SetKernelArguments(Out1?.GetIStorage(), null, true);
            // Unpacked as Item1 to Item3 in the same order in the completion action.
            aw.Workload = (Sc0, Sc1, Sc2);
            (In0 as ILNumerics.Core.Arrays.IVolatile)?.Dispose();
            //######## ^^^^^^^^  SETUP async task TO RETURN  ^^^^^^^^ ########## 
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled)
            {   // must keep alive across binary log generation:
                // Kept alive across logging, and balanced by the Release below.
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
            }
            return retObject;
        }

        /// <summary>
        /// Helper method to run a computational method asynchronously,
        /// allowing to specify 1 in, 2 out and 4 scalar parameters.
        /// </summary>
        [SecuritySafeCritical]
        public static ILNumerics.RetArray<Out0T> Run_1_2_4<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T>(
            ILNumerics.BaseArray<In0T> In0,
            ILNumerics.OutArray<Out1T> Out1,
            Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3,
            Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, ILNumerics.RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] String origMemberName = "", [CallerFilePath] String origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0)
        {
            // shortcut: detect if input array is already available (data are ready)
            if (object.Equals(In0, null) || isReadyScalar(In0))
            {
                return work((In0?.GetIStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>).AsInArray(), Out1, Sc0, Sc1, Sc2, Sc3);
            };
            //######## Vvvvvvvv  setup async computation  vvvvvvvv ########## 
            int paramsCount = 3 - (object.Equals(Out1, null) ? 1 : 0);
            CompletedAwaiter aw = CompletedAwaiter.Create();
            aw.Init<Byte, Func<Byte>>(null, null, 0, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;
            // Indices follow the registration order: input 0, outputs 0 and 1.
            aw.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var in0 = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var out1 = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    // Must match the tuple (Sc0, Sc1, Sc2, Sc3) stored in Workload.
                    var Sc = ((Sc0T, Sc1T, Sc2T, Sc3T))aw.Workload;
                    ILNumerics.Array<Out1T> Out1Local = (ILNumerics.Core.StorageLayer.BaseStorage<Out1T, ILNumerics.Array<Out1T>, ILNumerics.InArray<Out1T>, ILNumerics.OutArray<Out1T>, ILNumerics.RetArray<Out1T>, ILNumerics.Core.StorageLayer.Storage<Out1T>>.Create(out1, true))?.GetLocalArray(false);
                    out0.Assign2(
                        work(in0.AsRetArray(), Out1Local, Sc.Item1, Sc.Item2, Sc.Item3, Sc.Item4));

                    // move (i.e. copy the ref into the output storage)
                    if (!object.Equals(Out1Local, null))
                    {
                        // Moves work's Out1 storage into the caller's Out1 storage, only when Out1
                        // was given.
                        out1.Assign3(Out1Local.Storage, false);
                    }
                    aw.OnCompleted();
                }
            };
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            aw.m_allocateBuffersAction = (a) =>
            {
                for (int i = 0; i < paramsCount; i++)
                {
                    a.ReleasePendingKernel(false, null);
                }
            };
            var input = In0.GetIStorage();
            aw.SetKernelArguments(input, null, false);
            // prepare and return results
            ILNumerics.Core.StorageLayer.Storage<Out0T> newOut = null;
            newOut = newOut.CreateSegmentInternal();
            var retObject = newOut.GetRetArray();
            // Output 0 must be registered before Out1.
            aw.SetKernelArguments(newOut, null, true);
            aw.SetKernelArguments(Out1?.GetIStorage(), null, true);
            // Unpacked as Item1 to Item4 in the same order in the completion action.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3);
            (In0 as ILNumerics.Core.Arrays.IVolatile)?.Dispose();
            //######## ^^^^^^^^  SETUP async task TO RETURN  ^^^^^^^^ ########## 
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled)
            {   // must keep alive across binary log generation:
                // Kept alive across logging, and balanced by the Release below.
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                // ready! reset internal span buffers: enable caching
                // but only if we know this code will have come through the library's algorithms;
                // if user has control over this code, we can't guarantee
                // that views/indexers will be filled shortly.
                aw.ReleasePendingSize(true);
            }
            return retObject;
        }
    }
}
