using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.StorageLayer;



namespace ILNumerics.Core.Segments.Awaiter {
    using Settings = ILNumerics.Settings;

    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter> {

        #region static

        /// <summary>
        /// Runs work which is pure arithmetic and does not depend on GPU resources, i.e.
        /// designed to be used with CompletedAwaiters.
        /// </summary>
        /// <typeparam name="In0T">Primitive input type</typeparam>
        /// <typeparam name="Out0T">Primitive output type</typeparam>
        /// <typeparam name="Out1T">Primitive type for additional output array</typeparam>
        /// <typeparam name="Sc0T">Type of parameter #0</typeparam>
        /// <typeparam name="Sc1T">Type of parameter #1</typeparam>
        /// <typeparam name="Sc2T">Type of parameter #2</typeparam>
        /// <typeparam name="Sc3T">Type of parameter #3</typeparam>
        /// <typeparam name="Sc4T">Type of parameter #4</typeparam>
        /// <param name="In0">Input array #0</param>
        /// <param name="Out1">Output array #0</param>
        /// <param name="Sc0">Scalar parameter #0</param>
        /// <param name="Sc1">Scalar parameter #1</param>
        /// <param name="Sc2">Scalar parameter #2</param>
        /// <param name="Sc3">Scalar parameter #3</param>
        /// <param name="Sc4">Scalar parameter #4</param>
        /// <param name="work">Work to be performed</param>
        /// <param name="invocCount">Invocation counter</param>
        /// <returns>Output array</returns>
        /// <remarks>This method must not be used with GUI thread work. Only pure arithmetic operations 
        /// allowed. The first two parameters are input and output parameters, respectively. 
        /// The result needs to be returned by writing to the return value. An optional additional output parameter 
        /// can be supplied thru the Out1 parameter. 
        /// <br>The method signature provides
        /// scalar parameters to transport arguments. This mechanism is only needed for pure arithmetic awaiters.
        /// <para>If the input is null or a ready scalar (values directly accessible by the CPU) the work 
        /// is handled immediately. The order of execution is guaranteed. Otherwise, the 
        /// actual task gets run externally and independent from the current managed thread. In this case the 
        /// result array is returned immediately.</para>
        /// </remarks>
        #region parameters (1, 2, 5, 6, 7, 8)

        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_2_5<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T>(BaseArray<In0T> In0, OutArray<Out1T> Out1, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Func<InArray<In0T>, OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            // Runs inline only when no scheduling is needed: a null input, or a ready scalar whose
            // values the CPU can read now. In that case the result is the value work returns. No
            // awaiter is created and RunCount is not incremented.
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // execute immediately, maintaining execution order. 
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Sc0, Sc1, Sc2, Sc3, Sc4);
            } else {
                // Slots tracked by the awaiter: the input, the result and the optional Out1. The
                // count is 3 with Out1 and 2 without. The allocate-buffers action below releases
                // one pending kernel per slot, so this count must match the SetKernelArguments
                // calls that register storages.
                int paramsCount = 3 -
                    (object.Equals(Out1, null) ? 1 : 0);
                var awaiter = Create();
                // The type arguments and nulls indicate no kernel or device payload; only the
                // parameter count is meaningful here.
                awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
                // Falls back to this method's name when the delegate exposes no method name. The
                // caller's file, line and member are appended, for example "Foo[C:\\a.cs,42:Bar]".
                awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
                awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
                awaiter.Context.InvocationIdent = invocCount;

                // define the actual work to do
                awaiter.m_completedAction = aw => {
                    // The segment lock is released while user work runs, so arbitrary arithmetic
                    // does not block other segments. The using block restores it before the method
                    // returns, even if work throws.
                    using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                        // extract storages
                        var In0s = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                        // The result storage is the one created in the setup path and already
                        // handed to the caller, so assigning to it updates what the caller holds.
                        var Outs0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                        // The second output slot is registered even when Out1 is null, because
                        // SetKernelArguments is called with a null storage. Hence the
                        // null-conditional here and the null check before writing back.
                        var Outs1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                        // priv. copy of work data
                        var wd = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T))(aw.Workload);
                        // get and maybe create OutArray for optional output
                        var Out1a = Storage<Out1T>.Create(Outs1, true)?.GetLocalArray(false);
                        // run work and store result
                        Outs0.Assign2(work(In0s.AsRetArray(), Out1a, wd.Item1, wd.Item2, wd.Item3, wd.Item4, wd.Item5));

                        // Out1a is null only when no Out1 storage was registered. The extra output
                        // is copied back into the caller's storage only after work has run, so
                        // callers see it together with the main result.
                        if (!object.Equals(Out1a, null)) {
                            Outs1.Assign3(Out1a.Storage, false);
                        }
                        // Signals completion only after both outputs are assigned. Anything
                        // waiting on this awaiter must not observe partial results.
                        aw.OnCompleted();
                    }
                };
                // count runs
                System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

                // the awaiter is completed immediately. In order to maintain memory 
                // layout it allocates the buffer also.
                awaiter.m_allocateBuffersAction = a => {
                    // Nothing is allocated on a device here. Each registered argument still needs
                    // its pending kernel released once, or it stays pending. The loop bound is the
                    // captured paramsCount, so it matches whether Out1 was given.
                    for (int i = 0; i < paramsCount; i++) {
                        a.ReleasePendingKernel(false, null, null);
                    }
                };

                // The order matters. The input is registered first, then the result, then Out1.
                // The completed action reads InputStorages[0], OutputStorages[0] and
                // OutputStorages[1] by these positions.
                awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
                Storage<Out0T> Out0s = null;
                // The result storage is created now, empty, so the caller gets a handle at once.
                // Assign2 fills it later when the awaiter completes.
                Out0s = SegmentTypeExtensions.CreateSegmentInternal(Out0s);
                var Out0a = Out0s.GetRetArray();
                awaiter.SetKernelArguments(Out0s, null, true);
                awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
                // The scalars are boxed into a tuple so the completed action can unpack them with
                // a cast. The tuple's element types and order must match the cast inside
                // m_completedAction exactly, or that cast throws.
                awaiter.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4);
                // remove volatile parameters imidiately following the kernel (juste after enqueueing)
                (In0 as Arrays.IVolatile)?.Dispose();
                // Setup must be complete, with storages, workload and actions all assigned, before
                // this call. Nothing on the awaiter should be changed after it.
                awaiter.SetSetupCompleted();

                // log if required
                if (awaiter.Context.BinloggingEnabled) {
                    // Retain keeps the awaiter alive while the log event references it.
                    // ReleasePendingSize may let it finish and be recycled. Release then drops the
                    // extra reference.
                    awaiter.Retain();
                    Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks), false);
                    awaiter.ReleasePendingSize(true);
                    awaiter.Release();
                } else {
                    // Without logging, no extra reference is needed. The pending-size release
                    // alone lets the awaiter proceed.
                    awaiter.ReleasePendingSize(true);
                }

                // return the result immediately. Multiple reads are possible, no matter if thread-safe or not.
                return Out0a;
            }
        }



        /// <summary>
        /// Same as Run_1_2_5, with six scalar parameters. The workload tuple cast must list Sc0T
        /// through Sc5T in order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_2_6<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T>(BaseArray<In0T> In0, OutArray<Out1T> Out1, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Func<InArray<In0T>, OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // execute immediately, maintaining execution order. 
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Sc0, Sc1, Sc2, Sc3, Sc4, Sc5);
            } else {
                int paramsCount = 3 -
                    (object.Equals(Out1, null) ? 1 : 0);
                var awaiter = Create();
                awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
                awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
                awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
                awaiter.Context.InvocationIdent = invocCount;

                // Must stay in step with the setup below: the input is at InputStorages[0], the
                // result at OutputStorages[0] and Out1 at OutputStorages[1].
                awaiter.m_completedAction = aw => {
                    using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                        // extract storages
                        var In0s = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                        var Outs0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                        var Outs1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                        // priv. copy of work data
                        var wd = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T))(aw.Workload);
                        // get and maybe create OutArray for optional output
                        var Out1a = Storage<Out1T>.Create(Outs1, true)?.GetLocalArray(false);
                        // run work and store result
                        Outs0.Assign2(work(In0s.AsRetArray(), Out1a, wd.Item1, wd.Item2, wd.Item3, wd.Item4, wd.Item5, wd.Item6));

                        if (!object.Equals(Out1a, null)) {
                            Outs1.Assign3(Out1a.Storage, false);
                        }
                        aw.OnCompleted();
                    }
                };
                // count runs
                System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

                awaiter.m_allocateBuffersAction = a => {
                    for (int i = 0; i < paramsCount; i++) {
                        a.ReleasePendingKernel(false, null, null);
                    }
                };

                awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
                Storage<Out0T> Out0s = null;
                Out0s = SegmentTypeExtensions.CreateSegmentInternal(Out0s);
                var Out0a = Out0s.GetRetArray();
                awaiter.SetKernelArguments(Out0s, null, true);
                awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
                awaiter.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5);
                // remove volatile parameters imidiately following the kernel (juste after enqueueing)
                (In0 as Arrays.IVolatile)?.Dispose();
                awaiter.SetSetupCompleted();

                // log if required
                if (awaiter.Context.BinloggingEnabled) {
                    awaiter.Retain();
                    Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks), false);
                    awaiter.ReleasePendingSize(true);
                    awaiter.Release();
                } else {
                    awaiter.ReleasePendingSize(true);
                }

                // return the result immediately. Multiple reads are possible, no matter if thread-safe or not.
                return Out0a;
            }
        }



        /// <summary>
        /// Same as Run_1_2_5, with seven scalar parameters. The workload tuple cast must list Sc0T
        /// through Sc6T in order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_2_7<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T>(BaseArray<In0T> In0, OutArray<Out1T> Out1, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Func<InArray<In0T>, OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // execute immediately, maintaining execution order. 
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6);
            } else {
                int paramsCount = 3 -
                    (object.Equals(Out1, null) ? 1 : 0);
                var awaiter = Create();
                awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
                awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
                awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
                awaiter.Context.InvocationIdent = invocCount;

                awaiter.m_completedAction = aw => {
                    using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                        // extract storages
                        var In0s = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                        var Outs0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                        var Outs1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                        // priv. copy of work data
                        var wd = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T))(aw.Workload);
                        // get and maybe create OutArray for optional output
                        var Out1a = Storage<Out1T>.Create(Outs1, true)?.GetLocalArray(false);
                        // run work and store result
                        Outs0.Assign2(work(In0s.AsRetArray(), Out1a, wd.Item1, wd.Item2, wd.Item3, wd.Item4, wd.Item5, wd.Item6, wd.Item7));

                        if (!object.Equals(Out1a, null)) {
                            Outs1.Assign3(Out1a.Storage, false);
                        }

                        aw.OnCompleted();
                    }
                };
                // count runs
                System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

                awaiter.m_allocateBuffersAction = a => {
                    for (int i = 0; i < paramsCount; i++) {
                        a.ReleasePendingKernel(false, null, null);
                    }
                };

                awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
                Storage<Out0T> Out0s = null;
                Out0s = SegmentTypeExtensions.CreateSegmentInternal(Out0s);
                var Out0a = Out0s.GetRetArray();
                awaiter.SetKernelArguments(Out0s, null, true);
                awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
                awaiter.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6);
                // remove volatile parameters imidiately following the kernel (juste after enqueueing)
                (In0 as Arrays.IVolatile)?.Dispose();
                awaiter.SetSetupCompleted();

                // log if required
                if (awaiter.Context.BinloggingEnabled) {
                    awaiter.Retain();
                    Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks), false);
                    awaiter.ReleasePendingSize(true);
                    awaiter.Release();
                } else {
                    awaiter.ReleasePendingSize(true);
                }

                // return the result immediately. Multiple reads are possible, no matter if thread-safe or not.
                return Out0a;
            }
        }

        /// <summary>
        /// Same as Run_1_2_5, with eight scalar parameters. An eight-element tuple nests its last
        /// element in Rest, so Sc7 is read as wd.Rest.Item1.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_2_8<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T>(BaseArray<In0T> In0, OutArray<Out1T> Out1, Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Sc7T Sc7, Func<InArray<In0T>, OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", [CallerLineNumber] int origSourceLineNumber = 0) {
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // execute immediately, maintaining execution order. 
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Out1, Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7);
            } else {
                int paramsCount = 3 -
                    (object.Equals(Out1, null) ? 1 : 0);
                var awaiter = Create();
                awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
                awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
                awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
                awaiter.Context.InvocationIdent = invocCount;

                awaiter.m_completedAction = aw => {
                    using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                        // extract storages
                        var In0s = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                        var Outs0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                        var Outs1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                        // priv. copy of work data
                        var wd = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T))(aw.Workload);
                        // get and maybe create OutArray for optional output
                        var Out1a = Storage<Out1T>.Create(Outs1, true)?.GetLocalArray(false);
                        // run work and store result
                        Outs0.Assign2(work(In0s.AsRetArray(), Out1a, wd.Item1, wd.Item2, wd.Item3, wd.Item4, wd.Item5, wd.Item6, wd.Item7, wd.Rest.Item1));

                        if (!object.Equals(Out1a, null)) {
                            Outs1.Assign3(Out1a.Storage, false);
                        }
                        aw.OnCompleted();
                    }
                };
                // count runs
                System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

                awaiter.m_allocateBuffersAction = a => {
                    for (int i = 0; i < paramsCount; i++) {
                        a.ReleasePendingKernel(false, null, null);
                    }
                };

                awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
                Storage<Out0T> Out0s = null;
                Out0s = SegmentTypeExtensions.CreateSegmentInternal(Out0s);
                var Out0a = Out0s.GetRetArray();
                awaiter.SetKernelArguments(Out0s, null, true);
                awaiter.SetKernelArguments(Out1?.GetIStorage(), null, true);
                // An eight-element value tuple is stored as ValueTuple with a nested Rest tuple.
                // The cast in the completed action must use the same eight types to match.
                awaiter.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7);
                // remove volatile parameters imidiately following the kernel (juste after enqueueing)
                (In0 as Arrays.IVolatile)?.Dispose();
                awaiter.SetSetupCompleted();

                // log if required
                if (awaiter.Context.BinloggingEnabled) {
                    awaiter.Retain();
                    Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks), false);
                    awaiter.ReleasePendingSize(true);
                    awaiter.Release();
                } else {
                    awaiter.ReleasePendingSize(true);
                }

                // return the result immediately. Multiple reads are possible, no matter if thread-safe or not.
                return Out0a;
            }
        }
        #endregion

        #endregion
    }
}
