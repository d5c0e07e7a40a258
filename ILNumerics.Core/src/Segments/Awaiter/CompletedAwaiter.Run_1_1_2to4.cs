/*
 * Runs a work delegate on one input array plus two to four scalar arguments, either at once or
 * through a CompletedAwaiter whose completed action runs the delegate later. When the input is
 * null or passes isReadyScalar, the delegate is called directly on the calling thread and its
 * result is returned. Otherwise each method registers the input and a newly created output storage
 * as kernel arguments, packs the scalars into a tuple kept in Workload, and returns the output's
 * array before the work has run. The completed action later reads those storages and the tuple
 * back from the awaiter and assigns the delegate's result into the output storage.
 */
using System;
using System.Diagnostics.Contracts;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Arrays.Managed;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.StorageLayer;
using ILNU = ILNumerics.Core.Internal;
using GlobalResources = ILNumerics.Core.Properties.Resources;

namespace ILNumerics.Core.Segments.Awaiter 
{
    using Settings = ILNumerics.Settings;
    public partial class CompletedAwaiter : SegmentAwaiter    
    {
        /// <summary>
        /// Generic input element type, logical result, two scalars. The completed action, the
        /// buffer action, both kernel arguments and the workload are all set before
        /// SetSetupCompleted, and the returned RetLogical is taken from the output storage before
        /// any work runs.
        /// </summary>
        [SecuritySafeCritical]
        public static RetLogical Run_1_L_2<In0T, Sc0T, Sc1T>(BaseArray<In0T> In0,
                Sc0T Sc0, Sc1T Sc1,
                Func<InArray<In0T>, Sc0T, Sc1T, RetLogical> work,
                ulong invocCount,
                [CallerMemberName] string origMemberName = "",
                [CallerFilePath] string origSourceFilePath = "",
                [CallerLineNumber] int origSourceLineNumber = 0) 
        {
        
            // On this shortcut path no awaiter is created, RunCount is not incremented and no log
            // event is written. For a null In0 the null-conditional leaves in0 null, and that null
            // is what reaches AsInArray and the delegate.
            if (Equals(In0, null) || isReadyScalar(In0)) {
                   // immediate execution for scalar input or "empty" input
                   var in0 = In0?.GetIStorage() as Storage<In0T>;
                   return work(in0.AsInArray(), Sc0, Sc1);
            } 

            // One input plus one output storage. This has to equal the number of
            // SetKernelArguments calls below, because the buffer action calls ReleasePendingKernel
            // once per parameter.
            int paramsCount = 2;
            var aw = CompletedAwaiter.Create();
            aw.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            // invocCount is stored unchanged as the context's InvocationIdent.
            aw.Context.InvocationIdent = invocCount;

            // This is the deferred step. It reads input and output back at index 0 of the storages
            // registered during setup, so the order of the SetKernelArguments calls decides what
            // each index returns. Here the delegate receives the input through AsRetArray, while
            // the shortcut path uses AsInArray.
            aw.m_completedAction = (CompletedAwaiter awO) => { 
                // The whole body sits inside the using block, so the SegmentLock obtained from
                // Release is disposed only after OnCompleted has run.
                using (SegmentLock currLock = SegmentLock.Release(awO.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                     var in0 = awO.InputStorages[0].GetStorage() as Storage<In0T>;
                     var outS = awO.OutputStorages[0].GetStorage() as LogicalStorage;
                     // The cast must name the same types in the same order as the tuple stored in
                     // Workload during setup. A mismatch fails here, when the work completes, not
                     // during setup.
                     var scs = ((Sc0T, Sc1T))awO.Workload;
                     // Assign2 writes the delegate's result into the output storage whose
                     // RetLogical was already handed back to the caller during setup.
                     outS.Assign2(work(in0.AsRetArray(), scs.Item1, scs.Item2));

                     awO.OnCompleted();
                }
            };

            // Statistics
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // Loops paramsCount times, once for each of the two storages registered as kernel
            // arguments.
            aw.m_allocateBuffersAction = (CompletedAwaiter awA) => {
                for (int i = 0; i < paramsCount; ++i)
                    awA.ReleasePendingKernel(false);
            };
            // The input is registered with isOutput false, so the awaiter only reads the
            // caller's storage. The output below uses isOutput true.
            aw.SetKernelArguments(In0.GetIStorage(), isOutput: false);
            // The null local only fixes the LogicalStorage type. CreateSegmentInternal is called
            // on it, and its result replaces the null as the output storage.
            LogicalStorage Out0 = null;
            Out0 = Out0.CreateSegmentInternal();
            // Taken now and returned at the end, so the caller holds the result array before the
            // work has run.
            var Out0Data = Out0.GetRetArray();
            aw.SetKernelArguments(Out0, isOutput: true);
            // Scalars are kept as a single tuple in Sc0, Sc1 order, matching the cast in the
            // completed action.
            aw.Workload = (Sc0, Sc1);
            (In0 as IVolatile)?.Dispose();
            // cannot be recycled since current thread stays 
            // needs to be signaled completed (if at all required):
            aw.SetSetupCompleted(); // marks completion of buffer associated tasks
             // ReleasePendingSize runs in both branches. With logging on, Retain and Release
             // bracket the log call and ReleasePendingSize, so the awaiter is held while the event
             // is built from it.
             if (aw.Context.BinloggingEnabled) {
                  // Might be logging multithreaded: ensure completed awaiter does not get released:
                  aw.Retain();
                  Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                  aw.ReleasePendingSize();
                  aw.Release();
             } else {
                  aw.ReleasePendingSize();
             }

            // Its data is filled in only when the completed action assigns the delegate's result.
            return Out0Data;
        }
        
        /// <summary>
        /// Logical input, generic result, two scalars. The steps are the same as in the method
        /// above, with the storage types swapped: the input is read back as LogicalStorage and the
        /// output is created as Storage&lt;Out0T&gt;.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_L_1_2<Out0T, Sc0T, Sc1T>(BaseArray<bool> In0,
                Sc0T Sc0, Sc1T Sc1,
                Func<InLogical, Sc0T, Sc1T, RetArray<Out0T>> work,
                ulong invocCount,
                [CallerMemberName] string origMemberName = "",
                [CallerFilePath] string origSourceFilePath = "",
                [CallerLineNumber] int origSourceLineNumber = 0) 
        {
        
            // A null or ready-scalar logical input runs the delegate immediately. The as-cast to
            // LogicalStorage gives null when In0 is null.
            if (Equals(In0, null) || isReadyScalar(In0)) {
                   // immediate execution for scalar input or "empty" input
                   var in0 = In0?.GetIStorage() as LogicalStorage;
                   return work(in0.AsInArray(), Sc0, Sc1);
            } 

            // The scalars are not counted here, because they travel in Workload and not as kernel
            // arguments.
            int paramsCount = 2;
            var aw = CompletedAwaiter.Create();
            aw.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;

            // The work delegate is captured by the closure. Only the storages and the scalar tuple
            // come from the awaiter passed in.
            aw.m_completedAction = (CompletedAwaiter awO) => { 
                using (SegmentLock currLock = SegmentLock.Release(awO.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                     var in0 = awO.InputStorages[0].GetStorage() as LogicalStorage;
                     var outS = awO.OutputStorages[0].GetStorage() as Storage<Out0T>;
                     var scs = ((Sc0T, Sc1T))awO.Workload;
                     // The RetArray<Out0T> result goes into the Storage<Out0T> from which the
                     // returned array was taken.
                     outS.Assign2(work(in0.AsRetArray(), scs.Item1, scs.Item2));

                     awO.OnCompleted();
                }
            };

            // Statistics
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // One ReleasePendingKernel call for each of the two registered storages.
            aw.m_allocateBuffersAction = (CompletedAwaiter awA) => {
                for (int i = 0; i < paramsCount; ++i)
                    awA.ReleasePendingKernel(false);
            };
            aw.SetKernelArguments(In0.GetIStorage(), isOutput: false);
            // The output storage is typed by Out0T, so the returned array has the same element
            // type as the delegate's result.
            Storage<Out0T> Out0 = null;
            Out0 = Out0.CreateSegmentInternal();
            var Out0Data = Out0.GetRetArray();
            aw.SetKernelArguments(Out0, isOutput: true);
            aw.Workload = (Sc0, Sc1);
            (In0 as IVolatile)?.Dispose();
            // cannot be recycled since current thread stays 
            // needs to be signaled completed (if at all required):
            aw.SetSetupCompleted(); // marks completion of buffer associated tasks
             // The same retain, log, release sequence as in the first method. Without logging,
             // only ReleasePendingSize runs.
             if (aw.Context.BinloggingEnabled) {
                  // Might be logging multithreaded: ensure completed awaiter does not get released:
                  aw.Retain();
                  Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                  aw.ReleasePendingSize();
                  aw.Release();
             } else {
                  aw.ReleasePendingSize();
             }

            return Out0Data;
        }
        
        /// <summary>
        /// Logical input and logical result with two scalars. Both storages are LogicalStorage, and
        /// only the scalar types Sc0T and Sc1T are generic.
        /// </summary>
        [SecuritySafeCritical]
        public static RetLogical Run_L_L_2<Sc0T, Sc1T>(BaseArray<bool> In0,
                Sc0T Sc0, Sc1T Sc1,
                Func<InLogical, Sc0T, Sc1T, RetLogical> work,
                ulong invocCount,
                [CallerMemberName] string origMemberName = "",
                [CallerFilePath] string origSourceFilePath = "",
                [CallerLineNumber] int origSourceLineNumber = 0) 
        {
        
            // Shortcut for null or ready-scalar input. The delegate's RetLogical is returned
            // directly, with no awaiter.
            if (Equals(In0, null) || isReadyScalar(In0)) {
                   // immediate execution for scalar input or "empty" input
                   var in0 = In0?.GetIStorage() as LogicalStorage;
                   return work(in0.AsInArray(), Sc0, Sc1);
            } 

            int paramsCount = 2;
            var aw = CompletedAwaiter.Create();
            aw.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;

            aw.m_completedAction = (CompletedAwaiter awO) => { 
                using (SegmentLock currLock = SegmentLock.Release(awO.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                     var in0 = awO.InputStorages[0].GetStorage() as LogicalStorage;
                     var outS = awO.OutputStorages[0].GetStorage() as LogicalStorage;
                     // A two-item tuple cast that must match the Workload set during setup.
                     var scs = ((Sc0T, Sc1T))awO.Workload;
                     outS.Assign2(work(in0.AsRetArray(), scs.Item1, scs.Item2));

                     awO.OnCompleted();
                }
            };

            // Statistics
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = (CompletedAwaiter awA) => {
                for (int i = 0; i < paramsCount; ++i)
                    awA.ReleasePendingKernel(false);
            };
            aw.SetKernelArguments(In0.GetIStorage(), isOutput: false);
            // A logical output storage, created the same way as in the first method.
            LogicalStorage Out0 = null;
            Out0 = Out0.CreateSegmentInternal();
            var Out0Data = Out0.GetRetArray();
            aw.SetKernelArguments(Out0, isOutput: true);
            aw.Workload = (Sc0, Sc1);
            (In0 as IVolatile)?.Dispose();
            // cannot be recycled since current thread stays 
            // needs to be signaled completed (if at all required):
            aw.SetSetupCompleted(); // marks completion of buffer associated tasks
             if (aw.Context.BinloggingEnabled) {
                  // Might be logging multithreaded: ensure completed awaiter does not get released:
                  aw.Retain();
                  Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                  aw.ReleasePendingSize();
                  aw.Release();
             } else {
                  aw.ReleasePendingSize();
             }

            // Returned before the completed action has filled it.
            return Out0Data;
        }
        
        /// <summary>
        /// Generic input and output with three scalars. paramsCount stays 2, because the scalars do
        /// not become kernel arguments.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_3<In0T, Out0T, Sc0T, Sc1T, Sc2T>(BaseArray<In0T> In0,
                Sc0T Sc0, Sc1T Sc1, Sc2T Sc2,
                Func<InArray<In0T>, Sc0T, Sc1T, Sc2T, RetArray<Out0T>> work,
                ulong invocCount,
                [CallerMemberName] string origMemberName = "",
                [CallerFilePath] string origSourceFilePath = "",
                [CallerLineNumber] int origSourceLineNumber = 0) 
        {
        
            if (Equals(In0, null) || isReadyScalar(In0)) {
                   // immediate execution for scalar input or "empty" input
                   var in0 = In0?.GetIStorage() as Storage<In0T>;
                   // The immediate call passes all three scalars in declaration order.
                   return work(in0.AsInArray(), Sc0, Sc1, Sc2);
            } 

            int paramsCount = 2;
            var aw = CompletedAwaiter.Create();
            aw.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;

            aw.m_completedAction = (CompletedAwaiter awO) => { 
                using (SegmentLock currLock = SegmentLock.Release(awO.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                     var in0 = awO.InputStorages[0].GetStorage() as Storage<In0T>;
                     var outS = awO.OutputStorages[0].GetStorage() as Storage<Out0T>;
                     // A three-item tuple, where Item3 carries Sc2. Adding or reordering a scalar
                     // means changing both this cast and the Workload assignment.
                     var scs = ((Sc0T, Sc1T, Sc2T))awO.Workload;
                     outS.Assign2(work(in0.AsRetArray(), scs.Item1, scs.Item2, scs.Item3));

                     awO.OnCompleted();
                }
            };

            // Statistics
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = (CompletedAwaiter awA) => {
                for (int i = 0; i < paramsCount; ++i)
                    awA.ReleasePendingKernel(false);
            };
            aw.SetKernelArguments(In0.GetIStorage(), isOutput: false);
            Storage<Out0T> Out0 = null;
            Out0 = Out0.CreateSegmentInternal();
            var Out0Data = Out0.GetRetArray();
            aw.SetKernelArguments(Out0, isOutput: true);
            // A three-scalar tuple, read back by the cast in the completed action.
            aw.Workload = (Sc0, Sc1, Sc2);
            (In0 as IVolatile)?.Dispose();
            // cannot be recycled since current thread stays 
            // needs to be signaled completed (if at all required):
            aw.SetSetupCompleted(); // marks completion of buffer associated tasks
             if (aw.Context.BinloggingEnabled) {
                  // Might be logging multithreaded: ensure completed awaiter does not get released:
                  aw.Retain();
                  Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                  aw.ReleasePendingSize();
                  aw.Release();
             } else {
                  aw.ReleasePendingSize();
             }

            return Out0Data;
        }
        
        /// <summary>
        /// Four scalars, otherwise the same as the three-scalar variant above.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_4<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T>(BaseArray<In0T> In0,
                Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3,
                Func<InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, RetArray<Out0T>> work,
                ulong invocCount,
                [CallerMemberName] string origMemberName = "",
                [CallerFilePath] string origSourceFilePath = "",
                [CallerLineNumber] int origSourceLineNumber = 0) 
        {
        
            if (Equals(In0, null) || isReadyScalar(In0)) {
                   // immediate execution for scalar input or "empty" input
                   var in0 = In0?.GetIStorage() as Storage<In0T>;
                   // The direct call passes Sc0 through Sc3 unchanged.
                   return work(in0.AsInArray(), Sc0, Sc1, Sc2, Sc3);
            } 

            int paramsCount = 2;
            var aw = CompletedAwaiter.Create();
            aw.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;

            aw.m_completedAction = (CompletedAwaiter awO) => { 
                using (SegmentLock currLock = SegmentLock.Release(awO.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                     var in0 = awO.InputStorages[0].GetStorage() as Storage<In0T>;
                     var outS = awO.OutputStorages[0].GetStorage() as Storage<Out0T>;
                     // The four-item cast must match the tuple stored in Workload. Item4 carries
                     // Sc3.
                     var scs = ((Sc0T, Sc1T, Sc2T, Sc3T))awO.Workload;
                     outS.Assign2(work(in0.AsRetArray(), scs.Item1, scs.Item2, scs.Item3, scs.Item4));

                     awO.OnCompleted();
                }
            };

            // Statistics
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = (CompletedAwaiter awA) => {
                for (int i = 0; i < paramsCount; ++i)
                    awA.ReleasePendingKernel(false);
            };
            aw.SetKernelArguments(In0.GetIStorage(), isOutput: false);
            Storage<Out0T> Out0 = null;
            Out0 = Out0.CreateSegmentInternal();
            var Out0Data = Out0.GetRetArray();
            aw.SetKernelArguments(Out0, isOutput: true);
            // Sc0 to Sc3 are packed in this order and unpacked by position in the completed
            // action.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3);
            (In0 as IVolatile)?.Dispose();
            // cannot be recycled since current thread stays 
            // needs to be signaled completed (if at all required):
            aw.SetSetupCompleted(); // marks completion of buffer associated tasks
             if (aw.Context.BinloggingEnabled) {
                  // Might be logging multithreaded: ensure completed awaiter does not get released:
                  aw.Retain();
                  Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                  aw.ReleasePendingSize();
                  aw.Release();
             } else {
                  aw.ReleasePendingSize();
             }

            // The caller gets this array right after setup. Its contents come from Assign2 once
            // the awaiter completes.
            return Out0Data;
        }
   }
}
