using System;
using System.Reflection;
using System.Security;
using System.Threading;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Segments.Awaiter {
    using Settings = ILNumerics.Settings;

    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter> {
        
        #region Run 1 ouput 5-args works with scalar inputs

        /// <summary>
        /// Invokes a lambda function expecting 1 array based argument, which would be executed immediately on the current thread
        /// </summary>
        /// <remarks>Only works if the input arrays are both scalars, i.e. storing one and only value each. In that case all other array arguments
        /// are expressed as scalar type arguments. 
        /// 
        /// The function will not create the planned array, but return a VALUE instead. </remarks>
        /// <returns> The result of the evaluation. </returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_5<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T>(
            BaseArray<In0T> In0, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Func<InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, RetArray<Out0T>> work, 
            ulong invocCount, [System.Runtime.CompilerServices.CallerMemberName] string origMemberName = "", 
            [System.Runtime.CompilerServices.CallerFilePath] string origSourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int origSourceLineNumber = 0) {

            // A null input or a scalar that is already available skips the deferred machinery. The
            // work runs at once on the calling thread, and its own result is returned, so no
            // awaiter or output segment is created.
            if (Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Sc0, Sc1, Sc2, Sc3, Sc4);
            }
            // This is one input storage plus one output storage. The allocation action below
            // releases one pending kernel per parameter, so this count must match the number of
            // SetKernelArguments calls.
            int paramsCount = 2;
            // get a new CompletedAwaiter from the mempool. Set number of params: 2
            CompletedAwaiter retVal = CompletedAwaiter.Create();
            // init remote awaiter
            retVal.Init<byte, Func<byte>>(null, null, 0uL, null, paramsCount);
            // A delegate's Method is not null in practice, so the fallback rarely applies. The
            // caller's file, line and member are appended for diagnostics, e.g.
            // "Abs[C:\src\Calc.cs,42:Compute]".
            retVal.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            retVal.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            retVal.Context.InvocationIdent = invocCount;
            // define the computation
            retVal.m_completedAction = (CompletedAwaiter aw) => { // invoked during .Evaluate()
                // The segment lock is released while the user work runs and re-taken when the
                // block is disposed. OnCompleted below therefore runs before the lock is restored.
                using (var _ = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // initiate the calculation
                    Storage<In0T> x0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<Out0T> z0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // This cast must name exactly the tuple shape stored in Workload further down.
                    // Any change in arity or order there throws InvalidCastException here at
                    // evaluation time, not at setup.
                    var wl = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T))aw.Workload;
                    // The work returns a new array. Its result is moved into the output segment
                    // that was handed out to the caller as retArr before evaluation.
                    z0.Assign2(work((InArray<In0T>)x0.AsRetArray(), wl.Item1, wl.Item2, wl.Item3, wl.Item4, wl.Item5));
                    // This is signalled only after the output was assigned, so anything waiting on
                    // the awaiter finds the result filled.
                    aw.OnCompleted();
                }
            };
            // The counter is shared by all threads issuing segments, hence the atomic increment.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // perform intermediate work during allocation: IMPORTANT Gets called by the thread executing the awaiter!
            retVal.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // The closure captures paramsCount, so the number of releases stays tied to the
                // count passed to Init.
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };
            // store dimensional references
            retVal.SetKernelArguments(storage:In0.GetIStorage(), isOutput: false);
            // CreateSegmentInternal is invoked on a variable that is null. It cannot be an
            // instance call here, and the variable only supplies the element type Out0T.
            Storage<Out0T> out0Stor = null;
            out0Stor = out0Stor.CreateSegmentInternal();
            // The returned array wraps a storage that is still empty. It is filled when the
            // awaiter is evaluated.
            var retArr = out0Stor.GetRetArray();
            // store output matrices in Dimensions[1]..[paramsCount]
            retVal.SetKernelArguments(storage: out0Stor,  isOutput: true);
            // hold reference to payload
            retVal.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4);
            (In0 as IVolatile)?.Dispose();

            // Setup must be marked complete before the pending size is released, since that
            // release may let the awaiter proceed.
            retVal.SetSetupCompleted(); 
            // When logging, the awaiter is retained around the event so it stays alive while the
            // event reads it. The pending size release may otherwise let it run and be returned to
            // the pool. Release balances the Retain.
            if (retVal.Context.BinloggingEnabled) {
                retVal.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(retVal, work.Method.Name, retVal.StartedTicks));
                retVal.ReleasePendingSize();
                retVal.Release();
            } else {
                // Without logging, only the pending size is released. No extra retain is taken, so
                // none is released.
                retVal.ReleasePendingSize();
            }
            // The caller receives the deferred result. It is not computed yet unless evaluation
            // has already happened.
            return retArr;
        }
        #endregion

        #region Run 1 ouput 6-args works with scalar inputs

        /// <summary>
        /// Invokes a lambda function expecting 1 array based argument, which would be executed immediately on the current thread
        /// </summary>
        /// <remarks>Only works if the input arrays are both scalars, i.e. storing one and only value each. In that case all other array arguments
        /// are expressed as scalar type arguments. 
        /// 
        /// The function will not create the planned array, but return a VALUE instead. </remarks>
        /// <returns> The result of the evaluation. </returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_6<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T>(
            BaseArray<In0T> In0, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, 
            Func<InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, RetArray<Out0T>> work, 
            ulong invocCount, [System.Runtime.CompilerServices.CallerMemberName] string origMemberName = "", 
            [System.Runtime.CompilerServices.CallerFilePath] string origSourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int origSourceLineNumber = 0) {

            // Same immediate path as in the 5-argument variant. A null input or a ready scalar
            // runs the work directly and no awaiter is created.
            if (Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Sc0, Sc1, Sc2, Sc3, Sc4, Sc5);
            }
            // One input plus one output. This must equal the number of kernel arguments registered
            // below.
            int paramsCount = 2;
            // get a new CompletedAwaiter from the mempool. Set number of params: 2
            CompletedAwaiter retVal = CompletedAwaiter.Create();
            // init remote awaiter
            retVal.Init<byte, Func<byte>>(null, null, 0uL, null, paramsCount);
            retVal.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            retVal.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            retVal.Context.InvocationIdent = invocCount;
            // define the computation
            retVal.m_completedAction = (CompletedAwaiter aw) => { // invoked during .Evaluate()
                using (var _ = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // initiate the calculation
                    Storage<In0T> x0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<Out0T> z0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // This must match the 6-item tuple stored in Workload, or the cast fails at
                    // evaluation.
                    var wl = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T))aw.Workload;
                    z0.Assign2(work((InArray<In0T>)x0.AsRetArray(), wl.Item1, wl.Item2, wl.Item3, wl.Item4, wl.Item5, wl.Item6));
                    aw.OnCompleted();
                }
            };
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // perform intermediate work during allocation: IMPORTANT Gets called by the thread executing the awaiter!
            retVal.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };
            // store dimensional references
            retVal.SetKernelArguments(storage:In0.GetIStorage(), isOutput: false);
            Storage<Out0T> out0Stor = null;
            // The null variable only carries the element type for the call.
            out0Stor = out0Stor.CreateSegmentInternal();
            var retArr = out0Stor.GetRetArray();
            // store output matrices in Dimensions[1]..[paramsCount]
            retVal.SetKernelArguments(storage: out0Stor,  isOutput: true);
            // hold reference to payload
            retVal.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5);
            (In0 as IVolatile)?.Dispose();

            // Marked complete before the pending size is released.
            retVal.SetSetupCompleted(); 
            if (retVal.Context.BinloggingEnabled) {
                // The retain keeps the awaiter alive while the creation event is logged. It is
                // paired with Release.
                retVal.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(retVal, work.Method.Name, retVal.StartedTicks));
                retVal.ReleasePendingSize();
                retVal.Release();
            } else {
                retVal.ReleasePendingSize();
            }
            return retArr;
        }
        #endregion

        #region Run 1 ouput 7-args works with scalar inputs

        /// <summary>
        /// Invokes a lambda function expecting 1 array based argument, which would be executed immediately on the current thread
        /// </summary>
        /// <remarks>Only works if the input arrays are both scalars, i.e. storing one and only value each. In that case all other array arguments
        /// are expressed as scalar type arguments. 
        /// 
        /// The function will not create the planned array, but return a VALUE instead. </remarks>
        /// <returns> The result of the evaluation. </returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_7<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T>(
            BaseArray<In0T> In0, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, 
            Func<InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, RetArray<Out0T>> work, 
            ulong invocCount, [System.Runtime.CompilerServices.CallerMemberName] string origMemberName = "", 
            [System.Runtime.CompilerServices.CallerFilePath] string origSourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int origSourceLineNumber = 0) {

            // A null input or a ready scalar is computed immediately. The work's result is
            // returned as is.
            if (Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6);
            }
            // One input plus one output, matched by the release loop in the allocation action.
            int paramsCount = 2;
            // get a new CompletedAwaiter from the mempool. Set number of params: 2
            CompletedAwaiter retVal = CompletedAwaiter.Create();
            // init remote awaiter
            retVal.Init<byte, Func<byte>>(null, null, 0uL, null, paramsCount);
            retVal.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            retVal.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            retVal.Context.InvocationIdent = invocCount;
            // define the computation
            retVal.m_completedAction = (CompletedAwaiter aw) => { // invoked during .Evaluate()
                using (var _ = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // initiate the calculation
                    Storage<In0T> x0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<Out0T> z0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // This must match the 7-item tuple stored in Workload.
                    var wl = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T))aw.Workload;
                    z0.Assign2(work((InArray<In0T>)x0.AsRetArray(), wl.Item1, wl.Item2, wl.Item3, wl.Item4, wl.Item5, wl.Item6, wl.Item7));
                    aw.OnCompleted();
                }
            };
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // perform intermediate work during allocation: IMPORTANT Gets called by the thread executing the awaiter!
            retVal.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };
            // store dimensional references
            retVal.SetKernelArguments(storage:In0.GetIStorage(), isOutput: false);
            Storage<Out0T> out0Stor = null;
            // The null variable only supplies Out0T to the call.
            out0Stor = out0Stor.CreateSegmentInternal();
            var retArr = out0Stor.GetRetArray();
            // store output matrices in Dimensions[1]..[paramsCount]
            retVal.SetKernelArguments(storage: out0Stor, isOutput: true);
            // hold reference to payload
            retVal.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6);

            (In0 as IVolatile)?.Dispose();

            // Setup is completed before the pending size is released.
            retVal.SetSetupCompleted(); 
            if (retVal.Context.BinloggingEnabled) {
                // The retain protects the awaiter during logging. It is balanced by Release.
                retVal.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(retVal, work.Method.Name, retVal.StartedTicks));
                retVal.ReleasePendingSize();
                retVal.Release();
            } else {
                retVal.ReleasePendingSize();
            }
            return retArr;
        }
        #endregion

        #region Run 1 ouput 8-args works with scalar inputs

/// <summary>
        /// Invokes a lambda function expecting 1 array based argument, which would be executed immediately on the current thread
        /// </summary>
        /// <remarks>Only works if the input arrays are both scalars, i.e. storing one and only value each. In that case all other array arguments
        /// are expressed as scalar type arguments. 
        /// 
        /// The function will not create the planned array, but return a VALUE instead. </remarks>
        /// <returns> The result of the evaluation. </returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_8<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T>(
            BaseArray<In0T> In0, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Sc7T Sc7,  
            Func<InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, RetArray<Out0T>> work, 
            ulong invocCount, [System.Runtime.CompilerServices.CallerMemberName] string origMemberName = "", 
            [System.Runtime.CompilerServices.CallerFilePath] string origSourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int origSourceLineNumber = 0) {

            // A null input or a ready scalar runs the work at once on this thread.
            if (Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7);
            }
            // One input plus one output, one pending kernel release each.
            int paramsCount = 2;
            // get a new CompletedAwaiter from the mempool. Set number of params: 2
            CompletedAwaiter retVal = CompletedAwaiter.Create();
            // init remote awaiter
            retVal.Init<byte, Func<byte>>(null, null, 0uL, null, paramsCount);
            retVal.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            retVal.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            retVal.Context.InvocationIdent = invocCount;
            // define the computation
            retVal.m_completedAction = (CompletedAwaiter aw) => { // invoked during .Evaluate()
                using (var _ = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // initiate the calculation
                    Storage<In0T> x0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<Out0T> z0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // This must match the 8-item tuple stored in Workload.
                    var wl = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T))aw.Workload;
                    z0.Assign2(work((InArray<In0T>)x0.AsRetArray(), wl.Item1, wl.Item2, wl.Item3, wl.Item4, wl.Item5, wl.Item6, wl.Item7, wl.Item8));
                    aw.OnCompleted();
                }
            };
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // perform intermediate work during allocation: IMPORTANT Gets called by the thread executing the awaiter!
            retVal.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };
            // store dimensional references
            retVal.SetKernelArguments(storage:In0.GetIStorage(), isOutput: false);
            Storage<Out0T> out0Stor = null;
            // The null variable only supplies Out0T to the call.
            out0Stor = out0Stor.CreateSegmentInternal();
            var retArr = out0Stor.GetRetArray();
            // store output matrices in Dimensions[1]..[paramsCount]
            retVal.SetKernelArguments(storage: out0Stor, isOutput: true);
            // hold reference to payload
            retVal.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7);

            (In0 as IVolatile)?.Dispose();

            // Setup is completed before the pending size is released.
            retVal.SetSetupCompleted(); 
            if (retVal.Context.BinloggingEnabled) {
                // The retain keeps the awaiter valid while the event is logged. It is balanced by
                // Release.
                retVal.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(retVal, work.Method.Name, retVal.StartedTicks));
                retVal.ReleasePendingSize();
                retVal.Release();
            } else {
                retVal.ReleasePendingSize();
            }
            return retArr;
        }

        #endregion

        #region Run 2 outputs

        /// <summary>
        /// Invokes a lambda function expecting 1 array based argument, which would be executed immediately on the current thread
        /// </summary>
        /// <remarks>Only works if the input arrays are both scalars, i.e. storing one and only value each.
        /// 
        /// The function will not create the planned array, but return ARRAY instead. </remarks>
        /// <returns> The result of the evaluation. </returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_2_0<In0T, Out0T, Out1T>(BaseArray<In0T> In0, OutArray<Out1T> Out1, Func<InArray<In0T>, OutArray<Out1T>, RetArray<Out0T>> work,
            ulong invocCount, [System.Runtime.CompilerServices.CallerMemberName] string origMemberName = "", [System.Runtime.CompilerServices.CallerFilePath] string origSourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int origSourceLineNumber = 0) {

            // On the immediate path Out1 goes straight to the work, which writes into it directly.
            if (Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1);
            }

            // This is the input, the return value and Out1. The count drops to 2 when Out1 is
            // null, so the release loop runs once per storage actually present.
            int paramsCount = 3 - (Equals(Out1, null) ? 1 : 0);
            // get a new CompletedAwaiter from the mempool. Set number of params: 3
            CompletedAwaiter retVal = CompletedAwaiter.Create();
            // init remote awaiter
            retVal.Init<byte, Func<byte>>(null, null, 0uL, null, paramsCount);
            retVal.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            retVal.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";

            // The invocation identifier ties this awaiter to the call that created it.
            retVal.Context.InvocationIdent = invocCount;

            // define the computation
            retVal.m_completedAction = (CompletedAwaiter aw) => { // invoked during .Evaluate()
                using (var _ = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // initiate the calculation
                    Storage<In0T> x0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<Out0T> z0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // This is null when no Out1 was given, and the null propagates through the
                    // next line.
                    Storage<Out1T> out1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                    // The work writes into a local array built from Out1's storage rather than
                    // into Out1 itself.
                    var out1Loc = Storage<Out1T>.Create(out1, true)?.GetLocalArray(false);

                    // Out1 is filled through the local array. The return value goes to the output
                    // segment as in the single-output variants.
                    z0.Assign2(work((InArray<In0T>)x0.AsRetArray(), (OutArray<Out1T>)out1Loc));
                    // The local result is copied back into Out1's storage only when an Out1 was
                    // supplied.
                    if (!Equals(out1Loc, null))
                        out1.Assign3(out1Loc.Storage, false);

                    // This is signalled after both outputs were written.
                    aw.OnCompleted();
                }
            };
            // The counter is shared across threads, hence the atomic increment.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // perform intermediate work during allocation: IMPORTANT Gets called by the thread executing the awaiter!
            retVal.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // The loop releases as many pending kernels as paramsCount counts, which depends
                // on whether Out1 was given.
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };
            // store dimensional references
            retVal.SetKernelArguments(storage:In0.GetIStorage(), isOutput: false);
            // The null variable only supplies Out0T to the call.
            Storage<Out0T> out0Stor = null;
            out0Stor = out0Stor.CreateSegmentInternal();
            var retArr = out0Stor.GetRetArray();
            // store output matrices in Dimensions[1]..[paramsCount]
            retVal.SetKernelArguments(storage: out0Stor, isOutput: true);
            // The second output is registered after the return value, so OutputStorages[1] refers
            // to Out1.
            retVal.SetKernelArguments(storage: Out1?.GetIStorage(), isOutput: true);
            (In0 as IVolatile)?.Dispose();

            // Setup is completed before the pending size is released.
            retVal.SetSetupCompleted(); 
            if (retVal.Context.BinloggingEnabled) {
                // The retain keeps the awaiter alive during logging. It is balanced by Release.
                retVal.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(retVal, work.Method.Name, retVal.StartedTicks));
                retVal.ReleasePendingSize();
                retVal.Release();
            } else {
                retVal.ReleasePendingSize();
            }
            // The return value is deferred, and Out1 is filled at the same evaluation.
            return retArr;
        }

        #endregion

    }
}
