/*
 * Runs a worker that takes two input arrays, plus scalar arguments and/or one extra output array,
 * either at once or deferred through a CompletedAwaiter. When an input is null or isReadyScalar
 * holds for both inputs, the worker is called directly and its result is returned. Otherwise an
 * awaiter from Create() gets a name built from the worker and the call site, and a completion
 * delegate. The input and output storages are registered as kernel arguments, and scalars are kept
 * in Workload. The caller gets a RetArray over an output storage that the completion delegate
 * fills later by calling the worker. The delegate reads the storages by index, so inputs must be
 * registered first (In0, then In1), followed by the outputs in order.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.StorageLayer;
using static ILNumerics.Settings;
using System.Security;
using ILNumerics.Core.Internal;
using System.Reflection;
using System;


namespace ILNumerics.Core.Segments.Awaiter {
    public partial class CompletedAwaiter : SegmentAwaiter, ILNumerics.Core.Global.ICacheable<CompletedAwaiter> {

        /// <summary>
        /// Variant with two input arrays, one scalar and a single returned array.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_2_1_1<In0T, In1T, Out0T, Sc0T>(BaseArray<In0T> In0, BaseArray<In1T> In1, Sc0T Sc0, Func<InArray<In0T>, InArray<In1T>, Sc0T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            // Fast path: no awaiter is created, and the worker runs synchronously on the caller's
            // thread. For a null input, the ?. hands null on to AsInArray instead of throwing
            // here.
            if (Equals(In0, null) || Equals(In1, null) ||
                (isReadyScalar(In0) && isReadyScalar(In1))) {
                // early evaluation
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), (In1?.GetIStorage() as Storage<In1T>).AsInArray(), Sc0);
            }
            // configure an CompletedAwaiter instance for the given call, not yet evaluated.            
            int paramsCount = 3; // two input arrays, one output array
            // paramsCount is passed to Init. The same captured value also sets how many times
            // m_allocateBuffersAction calls ReleasePendingKernel.
            var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            // Uses the worker's method name, or this method's own name ("Run_2_1_1") if Method is
            // null.
            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name = $"{awaiter.Name}[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            // Deferred body; it captures work and runs later with the awaiter as aw. The storages
            // are fetched by the positions in which SetKernelArguments registered them below.
            awaiter.m_completedAction = (aw) => {
                // The using block disposes the object from SegmentLock.Release when the body ends,
                // including when work throws.
                using (var storageLock = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    var in0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    var in1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // The cast must match the type stored in Workload below (a single Sc0T here),
                    // or it throws InvalidCastException.
                    var sc0T = (Sc0T)aw.Workload;
                    // evaluate expression:
                    out0.Assign2(work(in0.AsRetArray(), in1.AsRetArray(), sc0T));
                    // OnCompleted runs only after Assign2 has stored the worker's result in the
                    // output storage.
                    aw.OnCompleted();
                    }
                };
            // configure buffer allocation for kernels (reserves space for input storages since 
            // awaiter has reserved memory for the duration of its entire lifetime).           
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // Calls ReleasePendingKernel(false) once per parameter: three times here, since
            // paramsCount is 3.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false); // consider as param -> not releasing
                    }
                };
            // add storages for input arguments:
            awaiter.SetKernelArguments(In0.GetIStorage(), isOutput: false); // storages already fetched
            awaiter.SetKernelArguments(In1.GetIStorage(), isOutput: false);
            // create empty storage set for output arguments:
            Storage<Out0T> out0 = null;
            // CreateSegmentInternal is an extension method, so it can be called on the null local,
            // which only fixes the type. The returned storage is the one Assign2 later fills.
            out0 = out0.CreateSegmentInternal();
            // Out0 is returned before the worker has run; its contents are assigned when the
            // completion delegate executes.
            RetArray<Out0T> Out0 = out0.GetRetArray();            
            // set output kernels:
            awaiter.SetKernelArguments(out0, isOutput: true);
            // keep scalar arguments:
            awaiter.Workload = Sc0;
            // The volatile input wrappers are disposed only after their storages were handed to
            // the awaiter above.
            var in0v = (In0 as IVolatile);
            if (in0v != null) in0v.Dispose();
            var in1v = (In1 as IVolatile);
            if (in1v != null) in1v.Dispose();
            // Log the creation event:
            awaiter.SetSetupCompleted();
            // With binary logging on, Retain and Release bracket the log call and
            // ReleasePendingSize. Either branch calls ReleasePendingSize(true) exactly once.
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
                }
            else {
                awaiter.ReleasePendingSize(true);
                }
            // Returned in both cases: with or without logging.
            return Out0;
            }
        /// <summary>
        /// Same flow as Run_2_1_1, but with two scalar arguments carried together as a value tuple.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_2_1_2<In0T, In1T, Out0T, Sc0T, Sc1T>(BaseArray<In0T> In0, BaseArray<In1T> In1, Sc0T Sc0, Sc1T Sc1, Func<InArray<In0T>, InArray<In1T>, Sc0T, Sc1T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            // Fast path passes both scalars straight to the worker.
            if (Equals(In0, null) || Equals(In1, null) ||
                (isReadyScalar(In0) && isReadyScalar(In1))) {
                // early evaluation
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), (In1?.GetIStorage() as Storage<In1T>).AsInArray(), Sc0, Sc1);
            }
            // configure an CompletedAwaiter instance for the given call, not yet evaluated.            
            int paramsCount = 3; // two input arrays, one output array
            // paramsCount stays 3, because the scalars are not kernel arguments.
            var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name = $"{awaiter.Name}[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            // Ties the awaiter's context to the caller-supplied invocation count.
            awaiter.Context.InvocationIdent = invocCount;
            awaiter.m_completedAction = (aw) => {
                using (var storageLock = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    var in0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    var in1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // The tuple cast must match the (Sc0, Sc1) tuple stored in Workload below.
                    // Item1 and Item2 keep the argument order of the worker.
                    var sc01 = ((Sc0T, Sc1T))aw.Workload;
                    // evaluate expression:
                    out0.Assign2(work(in0.AsRetArray(), in1.AsRetArray(), sc01.Item1, sc01.Item2));
                    // The output is assigned before completion is signalled, as in the other
                    // variants.
                    aw.OnCompleted();
                    }
                };
            // configure buffer allocation for kernels (reserves space for input storages since 
            // awaiter has reserved memory for the duration of its entire lifetime).           
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // Three ReleasePendingKernel(false) calls: two inputs and one output.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false); // consider as param -> not releasing
                    }
                };
            // add storages for input arguments:
            awaiter.SetKernelArguments(In0.GetIStorage(), isOutput: false); // storages already fetched
            // The second input lands in InputStorages[1], which the delegate reads as in1.
            awaiter.SetKernelArguments(In1.GetIStorage(), isOutput: false);
            // create empty storage set for output arguments:
            Storage<Out0T> out0 = null;
            // A fresh output storage, distinct from the inputs, receives the deferred result.
            out0 = out0.CreateSegmentInternal();
            RetArray<Out0T> Out0 = out0.GetRetArray();            
            // set output kernels:
            awaiter.SetKernelArguments(out0, isOutput: true);
            // keep scalar arguments:
            awaiter.Workload = (Sc0, Sc1);
            // The volatile wrappers are released only after the input storages are registered.
            var in0v = (In0 as IVolatile);
            if (in0v != null) in0v.Dispose();
            var in1v = (In1 as IVolatile);
            if (in1v != null) in1v.Dispose();
            // Log the creation event:
            awaiter.SetSetupCompleted();
            // Same logging bracket as in Run_2_1_1.
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
                }
            else {
                awaiter.ReleasePendingSize(true);
                }
            // Out0 is backed by the storage registered as OutputStorages[0].
            return Out0;
            }
        /// <summary>
        /// Variant with two input arrays and an extra output array Out1 that the worker fills
        /// besides its returned array. Out1 may be null.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_2_2_0<In0T, In1T, Out0T, Out1T>(BaseArray<In0T> In0, BaseArray<In1T> In1, OutArray<Out1T> Out1, Func<InArray<In0T>, InArray<In1T>, OutArray<Out1T>, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            // On the fast path, the caller's Out1 is passed to the worker unchanged.
            if (Equals(In0, null) || Equals(In1, null) ||
                (isReadyScalar(In0) && isReadyScalar(In1))) {
                // early evaluation
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), (In1?.GetIStorage() as Storage<In1T>).AsInArray(), Out1);
            }
            // configure an CompletedAwaiter instance for the given call, not yet evaluated.            
            int paramsCount = 4 - (Equals(Out1, null) ? 1 : 0); // two input arrays, one or two output arrays
            // paramsCount is 4 with Out1 and 3 without it; e.g. Out1 == null gives 4 - 1 = 3. It
            // therefore matches the number of registered storages.
            var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name = $"{awaiter.Name}[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            // No Workload is read here, because this variant has no scalar arguments.
            awaiter.m_completedAction = (aw) => {
                using (var storageLock = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    var in0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    var in1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // The ?. allows the second output slot to be null when the caller passed no
                    // Out1.
                    var out1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                    // evaluate expression:
                    var out1Arr = Storage<Out1T>.Create(out1)?.GetLocalArray();
                    out0.Assign2(work(in0.AsRetArray(), in1.AsRetArray(), out1Arr));
                    // The Out1 result is copied back through Assign3 only when a local array was
                    // made. Otherwise only the returned array is assigned.
                    if (!Equals(out1Arr, null)) {
                        out1.Assign3(out1Arr.Storage);
                        }
                    // Signalled after both outputs have been written.
                    aw.OnCompleted();
                    }
                };
            // configure buffer allocation for kernels (reserves space for input storages since 
            // awaiter has reserved memory for the duration of its entire lifetime).           
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // Loop count follows paramsCount, so one call fewer when Out1 is null.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false); // consider as param -> not releasing
                    }
                };
            // add storages for input arguments:
            awaiter.SetKernelArguments(In0.GetIStorage(), isOutput: false); // storages already fetched
            // Inputs are registered before any output, so the output indices start at 0 for out0.
            awaiter.SetKernelArguments(In1.GetIStorage(), isOutput: false);
            // create empty storage set for output arguments:
            Storage<Out0T> out0 = null;
            out0 = out0.CreateSegmentInternal();
            RetArray<Out0T> Out0 = out0.GetRetArray();            
            // set output kernels:
            awaiter.SetKernelArguments(out0, isOutput: true);
            // Registered after out0, so Out1's storage becomes OutputStorages[1]. A null Out1
            // passes null here.
            awaiter.SetKernelArguments(Out1?.GetIStorage(), isOutput: true);
            // Disposal happens after registration, as in the scalar variants.
            var in0v = (In0 as IVolatile);
            if (in0v != null) in0v.Dispose();
            var in1v = (In1 as IVolatile);
            if (in1v != null) in1v.Dispose();
            // Log the creation event:
            awaiter.SetSetupCompleted();
            // Logging bracket as above; ReleasePendingSize(true) is called once on either path.
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
                }
            else {
                awaiter.ReleasePendingSize(true);
                }
            // The caller gets Out0 immediately. Out1 is filled through its storage when the
            // awaiter completes.
            return Out0;
            }
        /// <summary>
        /// Combines the extra output array Out1 with one scalar argument; Out1 may be null.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_2_2_1<In0T, In1T, Out0T, Out1T, Sc0T>(BaseArray<In0T> In0, BaseArray<In1T> In1, OutArray<Out1T> Out1, Sc0T Sc0, Func<InArray<In0T>, InArray<In1T>, OutArray<Out1T>, Sc0T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            // The fast path hands Out1 and Sc0 straight to the worker.
            if (Equals(In0, null) || Equals(In1, null) ||
                (isReadyScalar(In0) && isReadyScalar(In1))) {
                // early evaluation
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), (In1?.GetIStorage() as Storage<In1T>).AsInArray(), Out1, Sc0);
            }
            // configure an CompletedAwaiter instance for the given call, not yet evaluated.            
            int paramsCount = 4 - (Equals(Out1, null) ? 1 : 0); // two input arrays, one or two output arrays
            // paramsCount is 4 or 3 depending on Out1, as in Run_2_2_0.
            var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name = $"{awaiter.Name}[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            // The deferred body reads in0, in1, out0, optional out1 and the scalar, in that
            // registration order.
            awaiter.m_completedAction = (aw) => {
                using (var storageLock = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    var in0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    var in1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    var out1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                    // Must match the single Sc0T stored in Workload below.
                    var sc0T = (Sc0T)aw.Workload;
                    // evaluate expression:
                    var out1Arr = Storage<Out1T>.Create(out1)?.GetLocalArray();
                    out0.Assign2(work(in0.AsRetArray(), in1.AsRetArray(), out1Arr, sc0T));
                    // Copy-back into Out1's storage happens only when a local array exists.
                    if (!Equals(out1Arr, null)) {
                        out1.Assign3(out1Arr.Storage);
                        }
                    // Completion follows both assignments.
                    aw.OnCompleted();
                    }
                };
            // configure buffer allocation for kernels (reserves space for input storages since 
            // awaiter has reserved memory for the duration of its entire lifetime).           
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // One ReleasePendingKernel(false) per registered parameter.
            awaiter.m_allocateBuffersAction = (a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(false); // consider as param -> not releasing
                    }
                };
            // add storages for input arguments:
            awaiter.SetKernelArguments(In0.GetIStorage(), isOutput: false); // storages already fetched
            awaiter.SetKernelArguments(In1.GetIStorage(), isOutput: false);
            // create empty storage set for output arguments:
            Storage<Out0T> out0 = null;
            out0 = out0.CreateSegmentInternal();
            RetArray<Out0T> Out0 = out0.GetRetArray();            
            // set output kernels:
            awaiter.SetKernelArguments(out0, isOutput: true);
            // The second output slot, possibly null, follows out0.
            awaiter.SetKernelArguments(Out1?.GetIStorage(), isOutput: true);
            // keep scalar arguments:
            awaiter.Workload = Sc0;
            // Inputs are released here only after their storages are held by the awaiter.
            var in0v = (In0 as IVolatile);
            if (in0v != null) in0v.Dispose();
            var in1v = (In1 as IVolatile);
            if (in1v != null) in1v.Dispose();
            // Log the creation event:
            awaiter.SetSetupCompleted();
            // Same logging bracket and single ReleasePendingSize(true) as the other variants.
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
                }
            else {
                awaiter.ReleasePendingSize(true);
                }
            // Out0 is returned before the worker has run.
            return Out0;
            }
        }
    }
