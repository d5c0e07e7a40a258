/*
 * Runs a built-in engine math function either at once or as a deferred segment on a
 * CompletedAwaiter. A null input or inputs that pass isReadyScalar go straight to the work
 * delegate. Any other call gets an awaiter from CompletedAwaiter.Create and stores a completion
 * action in it. That action later reads the input and output storages back from the awaiter by
 * index, runs work, and copies the results into those storages. Setup registers kernel arguments
 * in a fixed order (inputs, return storage, optional out storages), stores any scalars in
 * Workload, marks setup complete and calls ReleasePendingSize. The caller gets back a RetArray
 * bound to the return storage straight away, before work has run.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.StorageLayer;
using Postulate = System.Diagnostics.Contracts.Contract;

namespace ILNumerics.Core.Segments.Awaiter {
    using Settings = ILNumerics.Settings;
    /// <summary>
    /// Awaiter for the built-in engine math functions. 
    /// 
    /// Class has fast creation method to provide minimum runtime overhead.
    /// 
    /// The functions wrapped around this construct are known to the system and its type specifics. 
    /// 
    /// This class implements the state machine for System.Runtime.CompilerServices.AsyncTaskMethodBuilder. It is therefore
    /// necessary to directly re-use a successfully created object without further modification. 
    /// Re-using this object in other, unrelated contexts may cause false operation of the library.
    /// </summary>
    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter> {

        #region Method Segments

        #region Run_1_3

        /// <summary>
        /// Run the function immediately or schedule it on a new awaiter and return the result array
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <typeparam name="Out1T"></typeparam>
        /// <typeparam name="Out2T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="Out1"></param>
        /// <param name="Out2"></param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_3_0<In0T, Out0T, Out1T, Out2T>
            (BaseArray<In0T> In0, OutArray<Out1T> Out1, OutArray<Out2T> Out2,
            Func<InArray<In0T>, OutArray<Out1T>, OutArray<Out2T>, RetArray<Out0T>> work, UInt64 invocCount,
             [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = 0) {
            // Fast path: with no input or a ready scalar input, work runs synchronously and no
            // awaiter is built. When In0 is null, In0?.GetIStorage() yields null, and whatever
            // AsInArray makes of a null storage is passed to work.
            if (object.Equals(In0, null) || isReadyScalar(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Out2);
            }
            // Counts the kernel arguments: one input, the return storage and up to two out
            // storages. With both outs null this is 2; with only Out2 given it is 3. The same
            // count sizes the awaiter in Init and sets how many times m_allocateBuffersAction
            // calls ReleasePendingKernel, so both must change together.
            int paramsCount = 4;
            if (Equals(Out1, null)) paramsCount--;
            if (Equals(Out2, null)) paramsCount--;
            
            // Init gets empty typed arguments; the only value given that is not null or zero is
            // paramsCount.
            var awaiter = CompletedAwaiter.Create();
            // init
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            // Falls back to this method's own name when the delegate has no Method. The
            // caller-info values are then appended, giving a name shaped like
            // "Sin[file.cs,42:Caller]".
            awaiter.Name = (work.Method?.Name ?? MethodBase.GetCurrentMethod().Name);
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            // Ties the segment to the invocation counter the caller passed in.
            awaiter.Context.InvocationIdent = invocCount;

            // Runs later, when the awaiter executes. It reads storages from the awaiter by index
            // instead of capturing the locals below. The indices therefore depend on the
            // SetKernelArguments order: input 0 is In0; output 0 is the return storage, 1 is Out1
            // and 2 is Out2.
            awaiter.m_completedAction = (aw) => {
                // The disposable from SegmentLock.Release is held across the whole body, including
                // the work call and OnCompleted.
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    //Pull objects
                    Storage<In0T> vIn0Storage = (aw.InputStorages[0].GetStorage() as Storage<In0T>);

                    Storage<Out0T> vOut0 = (aw.OutputStorages[0].GetStorage() as Storage<Out0T>);
                    // The ?. is needed because an absent out parameter is registered as a null
                    // slot, so OutputStorages[1] or [2] can be null.
                    Storage<Out1T> vOut1 = (aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>);
                    Storage<Out2T> vOut2 = (aw.OutputStorages[2]?.GetStorage() as Storage<Out2T>);                    
                    // Wraps the out storage in a local Array that work can fill through its
                    // OutArray parameter. If Create returns null, the ?. leaves arOut1 null and
                    // the write-back below is skipped.
                    Array<Out1T> arOut1 = BaseStorage<Out1T, Array<Out1T>, InArray<Out1T>, OutArray<Out1T>, RetArray<Out1T>, Storage<Out1T>>.Create(vOut1, true)?.GetLocalArray();
                    Array<Out2T> arOut2 = BaseStorage<Out2T, Array<Out2T>, InArray<Out2T>, OutArray<Out2T>, RetArray<Out2T>, Storage<Out2T>>.Create(vOut2, true)?.GetLocalArray();

                    //Do + Assign to out storage 
                    vOut0.Assign2(work(vIn0Storage.AsRetArray(), 
                        arOut1, arOut2));
                    // After work returns, anything it wrote into the local out arrays is moved
                    // back into the registered out storages, so the caller's OutArray sees the
                    // values.
                    if (!object.Equals(arOut1, null)) {
                        vOut1.Assign3(arOut1.Storage, false);
                    }
                    if (!object.Equals(arOut2, null)) {
                        vOut2.Assign3(arOut2.Storage, false);
                    }

                    // Signals completion only after the return value and both out values are
                    // assigned.
                    aw.OnCompleted();
                }
            };
            // Counts only deferred runs; the fast path above returns before this point. The
            // increment is atomic because runs may start from several threads.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // Calls ReleasePendingKernel once for each counted parameter. For example, with Out1
            // given and Out2 null, paramsCount is 3 and it is called three times.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false);
                }
            };
            //Setup params
            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
            Storage<Out0T> vOut0Storage = null;
            // CreateSegmentInternal is invoked on a variable that is still null, so the call
            // itself produces the new return storage rather than acting on an existing one.
            vOut0Storage = vOut0Storage.CreateSegmentInternal();
            // The RetArray handed back to the caller is taken here, before any work runs; the
            // completion action fills the same storage later through Assign2.
            RetArray<Out0T> result = vOut0Storage.GetRetArray();
            // The flag true registers this as an output, making the return storage
            // OutputStorages[0]. It must come before Out1 and Out2 so their indices stay 1 and 2.
            awaiter.SetKernelArguments(vOut0Storage, null, true);
            // An absent out parameter is still registered, as null, so that Out2 keeps index 2
            // even when Out1 is missing.
            awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
            awaiter.SetKernelArguments(Out2?.GetIStorage(), null, true);
            (In0 as IVolatile)?.Dispose();

            // Runs only after every argument is registered and a volatile input has been disposed.
            awaiter.SetSetupCompleted();

            //Logging
            if (awaiter.Context.BinloggingEnabled) {
                // With binary logging on, Retain and Release bracket the logging and the
                // ReleasePendingSize call, keeping an extra reference while the event holds the
                // awaiter.
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else {
                // Without logging, only the pending size is released; both branches make this call
                // exactly once.
                awaiter.ReleasePendingSize(true);
            }
            // return                    
            return result;
        }
        #endregion

        #region Run_1_3_1

        /// <summary>
        /// Run the function immediately or schedule it on a new awaiter and return the result array
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <typeparam name="Out1T"></typeparam>
        /// <typeparam name="Out2T"></typeparam>
        /// <typeparam name="Sc0T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="Out1"></param>
        /// <param name="Out2"></param>
        /// <param name="Sc0"></param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_3_1<In0T, Out0T, Out1T, Out2T, Sc0T>
            (BaseArray<In0T> In0, OutArray<Out1T> Out1, OutArray<Out2T> Out2, Sc0T Sc0, 
            Func<InArray<In0T>, OutArray<Out1T>, OutArray<Out2T>, Sc0T, RetArray<Out0T>> work, UInt64 invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = 0) {
            // Same fast path as Run_1_3_0, with the scalar Sc0 passed straight through to work.
            if (object.Equals(In0, null) || isReadyScalar(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Out2, Sc0);
            }
            // Sc0 is not a kernel argument; it travels in Workload, so the count still covers only
            // In0, the return storage and the two optional out storages.
            int paramsCount = 4;
            if (Equals(Out1, null)) paramsCount--;  
            if (Equals(Out2, null)) paramsCount--;  

            var awaiter = CompletedAwaiter.Create();
            // init
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            awaiter.Name = (work.Method?.Name ?? MethodBase.GetCurrentMethod().Name);
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            // Same completion action as Run_1_3_0, except that the scalar is read back from
            // Workload before work is called.
            awaiter.m_completedAction = (aw) => {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    //Pull objects
                    Storage<In0T> vIn0Storage = (aw.InputStorages[0].GetStorage() as Storage<In0T>);

                    Storage<Out0T> vOut0 = (aw.OutputStorages[0].GetStorage() as Storage<Out0T>);
                    Storage<Out1T> vOut1 = (aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>);
                    Storage<Out2T> vOut2 = (aw.OutputStorages[2]?.GetStorage() as Storage<Out2T>);                    
                    // Unboxes Workload into Sc0T; this relies on Workload having been set to Sc0
                    // during setup.
                    Sc0T vScal0 = (Sc0T)aw.Workload;
                    Array<Out1T> arOut1 = BaseStorage<Out1T, Array<Out1T>, InArray<Out1T>, OutArray<Out1T>, RetArray<Out1T>, Storage<Out1T>>.Create(vOut1, true)?.GetLocalArray();
                    Array<Out2T> arOut2 = BaseStorage<Out2T, Array<Out2T>, InArray<Out2T>, OutArray<Out2T>, RetArray<Out2T>, Storage<Out2T>>.Create(vOut2, true)?.GetLocalArray();

                    //Do + Assign to out storage 
                    vOut0.Assign2(work(vIn0Storage.AsRetArray(),
                        arOut1, arOut2, vScal0));
                    // Copies the Out1 result back to its registered storage only when a local out
                    // array was created.
                    if (!object.Equals(arOut1, null)) {
                        vOut1.Assign3(arOut1.Storage, false);
                    }
                    if (!object.Equals(arOut2, null)) {
                        vOut2.Assign3(arOut2.Storage, false);
                    }

                    aw.OnCompleted();
                }
            };
            // Same statistics increment as the other overloads; it is skipped on the fast path.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // Same ReleasePendingKernel loop, driven by paramsCount, which excludes the scalar.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false);
                }
            };
            //Setup params
            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
            Storage<Out0T> vOut0Storage = null;
            // Creates the return storage whose RetArray is returned before the deferred work runs.
            vOut0Storage = vOut0Storage.CreateSegmentInternal();
            RetArray<Out0T> result = vOut0Storage.GetRetArray();
            awaiter.SetKernelArguments(vOut0Storage, null, true);
            awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
            awaiter.SetKernelArguments(Out2?.GetIStorage(), null, true);
            // Workload is set before SetSetupCompleted, so it is in place whenever the completion
            // action reads it.
            awaiter.Workload = Sc0;
            (In0 as IVolatile)?.Dispose();

            // Setup is marked complete only after Workload and every kernel argument are in place.
            awaiter.SetSetupCompleted();

            //Logging
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                // The pending size is released while the logging reference is still held.
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else {
                awaiter.ReleasePendingSize(true);
            }
            // return                    
            return result;
        }
        #endregion

        #region Run_1_3_2

        /// <summary>
        /// Run the function immediately or schedule it on a new awaiter and return the result array
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <typeparam name="Out1T"></typeparam>
        /// <typeparam name="Out2T"></typeparam>
        /// <typeparam name="Sc0T"></typeparam>
        /// <typeparam name="Sc1T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="Out1"></param>
        /// <param name="Out2"></param>
        /// <param name="Sc0"></param>
        /// <param name="Sc1"></param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_3_2<In0T, Out0T, Out1T, Out2T, Sc0T, Sc1T>
            (BaseArray<In0T> In0, OutArray<Out1T> Out1, OutArray<Out2T> Out2, Sc0T Sc0, Sc1T Sc1,
            Func<InArray<In0T>, OutArray<Out1T>, OutArray<Out2T>, Sc0T, Sc1T, RetArray<Out0T>> work, UInt64 invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = 0) {
            // Fast path that passes both scalars straight through to work.
            if (object.Equals(In0, null) || isReadyScalar(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Out2, Sc0, Sc1);
            }
            // Neither scalar counts as a kernel argument; only the input, the return storage and
            // the non-null out storages do.
            int paramsCount = 4;
            if (Equals(Out1, null)) paramsCount--;  
            if (Equals(Out2, null)) paramsCount--;   

            var awaiter = CompletedAwaiter.Create();
            // init
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            // The awaiter is named the same way as in the other overloads: the method name
            // followed by the caller-info values.
            awaiter.Name = (work.Method?.Name ?? MethodBase.GetCurrentMethod().Name);
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            awaiter.m_completedAction = (aw) => {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    //Pull objects
                    Storage<In0T> vIn0Storage = (aw.InputStorages[0].GetStorage() as Storage<In0T>);

                    // The return storage is at output index 0, matching the first output
                    // registration below.
                    Storage<Out0T> vOut0 = (aw.OutputStorages[0].GetStorage() as Storage<Out0T>);
                    Storage<Out1T> vOut1 = (aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>);
                    Storage<Out2T> vOut2 = (aw.OutputStorages[2]?.GetStorage() as Storage<Out2T>);                    
                    // Unboxes the (Sc0T, Sc1T) value tuple stored at setup; the element types must
                    // match the generic arguments exactly or the cast fails.
                    var vScals = ((Sc0T, Sc1T))aw.Workload;
                    Sc0T vScal0 = vScals.Item1;
                    Sc1T vScal1 = vScals.Item2;
                    Array<Out1T> arOut1 = BaseStorage<Out1T, Array<Out1T>, InArray<Out1T>, OutArray<Out1T>, RetArray<Out1T>, Storage<Out1T>>.Create(vOut1, true)?.GetLocalArray();
                    Array<Out2T> arOut2 = BaseStorage<Out2T, Array<Out2T>, InArray<Out2T>, OutArray<Out2T>, RetArray<Out2T>, Storage<Out2T>>.Create(vOut2, true)?.GetLocalArray();

                    //Do + Assign to out storage 
                    vOut0.Assign2(work(vIn0Storage.AsRetArray(),
                        arOut1, arOut2, vScal0, vScal1));
                    // Writes the Out1 result back to its storage only when a local out array
                    // exists.
                    if (!object.Equals(arOut1, null)) {
                        vOut1.Assign3(arOut1.Storage, false);
                    }
                    if (!object.Equals(arOut2, null)) {
                        vOut2.Assign3(arOut2.Storage, false);
                    }

                    // Completion is signalled after the return value and both out values are
                    // written.
                    aw.OnCompleted();
                }
            };
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // Releases one pending kernel per counted parameter; the two scalars add nothing.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false);
                }
            };
            //Setup params
            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
            Storage<Out0T> vOut0Storage = null;
            // The return storage is created up front so that a RetArray can be returned at once.
            vOut0Storage = vOut0Storage.CreateSegmentInternal();
            RetArray<Out0T> result = vOut0Storage.GetRetArray();
            awaiter.SetKernelArguments(vOut0Storage, null, true);
            awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
            awaiter.SetKernelArguments(Out2?.GetIStorage(), null, true);
            // Packs both scalars into one value tuple, because Workload holds a single object.
            awaiter.Workload = (Sc0, Sc1);
            (In0 as IVolatile)?.Dispose();

            // Setup completes after the tuple is stored.
            awaiter.SetSetupCompleted();

            //Logging
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                // ReleasePendingSize is called inside the logging bracket, as in the other
                // overloads.
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else {
                awaiter.ReleasePendingSize(true);
            }
            // return                    
            return result;
        }

        #endregion 

        #region Run_2_1

        /// <summary>
        /// operations for binary function without output parameters
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="In1T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="In1"></param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_2_1_0<In0T, In1T, Out0T>(BaseArray<In0T> In0, BaseArray<In1T> In1, Func<InArray<In0T>, InArray<In1T>, RetArray<Out0T>> work, UInt64 invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = 0) 
        {
            // Synchronous when either input is null or both are ready scalars. A ready scalar
            // paired with a non-scalar still takes the deferred path.
            if (object.Equals(In0, null) || object.Equals(In1, null) || (isReadyScalar(In0) && isReadyScalar(In1))) 
            {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), (In1?.GetIStorage() as Storage<In1T>).AsInArray());
            }

            // Fixed at three: two inputs and the return storage. There are no optional outputs to
            // subtract.
            int paramsCount = 3;                                             

            var awaiter = CompletedAwaiter.Create();
            // init
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            // Uses the same naming scheme as the unary overloads.
            awaiter.Name = (work.Method?.Name ?? MethodBase.GetCurrentMethod().Name);
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            awaiter.m_completedAction = (aw) => 
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) 
                {
                    //Pull objects
                    Storage<In0T> vIn0Storage = (aw.InputStorages[0].GetStorage() as Storage<In0T>);
                    // Index 1 refers to In1 because In1 is registered second, after In0.
                    Storage<In1T> vIn1Storage = (aw.InputStorages[1].GetStorage() as Storage<In1T>);
                    
                    // The only output is the return storage, at index 0.
                    Storage<Out0T> vOut0 = (aw.OutputStorages[0].GetStorage() as Storage<Out0T>);

                    //Do + Assign to out storage 
                    vOut0.Assign2(work(vIn0Storage.AsRetArray(), vIn1Storage.AsRetArray()));
                    
                    // Completion is signalled after the single result has been assigned.
                    aw.OnCompleted();
                }
            };
            // Counts this deferred binary run; the synchronous path above is not counted.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // Calls ReleasePendingKernel three times, once per kernel argument.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false);
                }
            };
            
            // The order In0 then In1 fixes the input indices that the completion action reads.
            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);  
            awaiter.SetKernelArguments(In1.GetIStorage(), null, false);  
            Storage<Out0T> vOut0Storage = null;
            // The new return storage backs the RetArray returned below.
            vOut0Storage = vOut0Storage.CreateSegmentInternal();    
            RetArray<Out0T> result = vOut0Storage.GetRetArray();   
            // Registered as the only output, so it becomes OutputStorages[0].
            awaiter.SetKernelArguments(vOut0Storage, null, true);   
                                                                    
            (In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            
            // Runs after both volatile inputs are disposed and every argument is registered.
            awaiter.SetSetupCompleted();    
                                            

            //Logging
            if (awaiter.Context.BinloggingEnabled) 
            {
                // Keeps an extra reference while the creation event is logged and the pending size
                // is released.
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else 
            {
                // Without logging, the pending size is released directly.
                awaiter.ReleasePendingSize(true);
            }
            // return                    
            return result;
        }
        #endregion



        #endregion
    }
}
