using ILNumerics.Core.Logging;
using ILNumerics.Core.Logging.Entries;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.Memory;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Exceptions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Memory.Transfers;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Logging.EntryPayloads;
using ILNumerics.Core.Segments.Awaiter.Memory;

namespace ILNumerics.Core.Segments.Awaiter {
    public partial class CompletedAwaiter {

        #region static methods 

        #region 2/2/2
        /// <summary>
        /// Compose and run array kernel, then wait until parameter sweep completion.
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="In1T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <typeparam name="Out1T"></typeparam>
        /// <typeparam name="Sc0T"></typeparam>
        /// <typeparam name="Sc1T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="In1"></param>
        /// <param name="Out1">The second output param. May be null, if corresponding <see cref="OutArray{T}"/> leaf node is not being used.</param>
        /// <param name="Sc0"></param>
        /// <param name="Sc1"></param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_2_2_2<In0T, In1T,
          Out0T, Out1T, Sc0T, Sc1T>(BaseArray<In0T> In0, BaseArray<In1T> In1,
              OutArray<Out1T> Out1,
              Sc0T Sc0, Sc1T Sc1,
              Func<InArray<In0T>, InArray<In1T>, OutArray<Out1T>, Sc0T, Sc1T, RetArray<Out0T>> work,
              ulong invocCount,
              [CallerMemberName] string origMemberName = "",
              [CallerFilePath] string origSourceFilePath = "",
              [CallerLineNumber] int origSourceLineNumber = 0
              ) {
            // if any input is scalar: run normally on CPU and return
            if (object.Equals(In0, null) || object.Equals(In1, null) ||
                isReadyScalar<In0T>(In0) && isReadyScalar<In1T>(In1)) {
                // Immediate path: a missing input, or all inputs being ready scalars, makes
                // deferring pointless, so the kernel runs synchronously. A null input is passed on
                // as a null storage cast to InArray.
                return work(
                  ((In0 != null ? In0.GetIStorage() : null) as Storage<In0T>).AsInArray(),
                  ((In1 != null ? In1.GetIStorage() : null) as Storage<In1T>).AsInArray(),
                  Out1,
                  Sc0,
                  Sc1
                  );
            }

            // start opring into parameter sweep mode 
            int paramsCount = 4 - (object.Equals(Out1, null) ? 1 : 0);

            CompletedAwaiter aw = CompletedAwaiter.Create();
            // paramsCount counts the inputs plus Out0 and an optional Out1. For example, two
            // inputs, Out0 and an Out1 give 4; with Out1 null the count is 3.
            aw.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            // Names the segment after the kernel delegate's method. Falls back to this method's
            // name when the delegate exposes none.
            aw.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            // make name unique (maybe still not precise enough in many cases ...)
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            // Stores the caller-supplied invocation count so that repeated calls from the same
            // source location can be told apart.
            aw.Context.InvocationIdent = invocCount;

            // prepare completion action 
            aw.m_completedAction = (aw) => {
                // Inside this block the segment lock is released while the user kernel runs, so
                // other work is not blocked during execution.
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    Storage<In0T> In0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<In1T> In1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    Storage<Out0T> Out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    Storage<Out1T> Out1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                    // Scalar arguments travel as the awaiter's Workload. The cast must match the
                    // ValueTuple<Sc0T, Sc1T> stored during setup, or it throws at completion time.
                    var wl = ((ValueTuple<Sc0T, Sc1T>)aw.Workload);
                    // Out1 is wrapped in a local array so the kernel can write into it. If Out1
                    // was not given, this is null, and the kernel receives a null OutArray.
                    Array<Out1T> Out1Val = Storage<Out1T>.Create(Out1, true)?.GetLocalArray();
                    // Inputs are handed to the kernel as RetArray, so it may consume their
                    // storage. The result is assigned into the placeholder storage that was
                    // returned to the caller earlier.
                    Out0.Assign2(work(In0.AsRetArray(),
                      In1.AsRetArray(),
                      (OutArray<Out1T>)Out1Val,
                      wl.Item1,
                      wl.Item2
                      ));
                    // Copies the kernel's Out1 result back into the storage the caller holds. This
                    // is skipped when the caller passed no Out1.
                    if (!object.Equals(Out1Val, null))
                        Out1.Assign3(Out1Val.Storage, false);
                    aw.OnCompleted();
                }
            };

            // start actual work - increase the number of sweeps scheduled. 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // Called once per registered argument. The loop bound is paramsCount, so it shrinks by
            // one when Out1 is null, matching the number of SetKernelArguments calls that actually
            // pass storage.
            aw.m_allocateBuffersAction = (a) => {
                // for all input and output args: pass back all memory to release 
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel();
            };
            // associate all arguments with the segment: store cloned params 
            // input 0:
            aw.SetKernelArguments(In0.GetIStorage()); // increase ref count in order to prevent complete release 
            // input 1:
            aw.SetKernelArguments(In1.GetIStorage()); // increase ref count in order to prevent complete release 
            // no extra input. Output will follow. 

            // create return value for Out0 (with dummy (0-sized) storage attached)
            Storage<Out0T> Out0Val = null;
            // Creates an empty placeholder storage for Out0. The caller receives it at once as
            // ret, and Assign2 fills it in when the work completes.
            Out0Val = Out0Val.CreateSegmentInternal();
            RetArray<Out0T> ret = Out0Val.GetRetArray();
            // Output arguments are registered after the inputs. The completion action reads them
            // as OutputStorages[0] and [1], while inputs are read by position in InputStorages.
            aw.SetKernelArguments(Out0Val, null, true);
            // create output param Out1 (from ret or pass storage over)
            aw.SetKernelArguments(Out1 != null ? Out1.GetIStorage() : null, null, true);
            // The workload has to be stored before SetSetupCompleted. The completion action reads
            // it back, and after setup completes that action may run on another thread.
            aw.Workload = new ValueTuple<Sc0T, Sc1T>(Sc0, Sc1);
            // Volatile (temporary) inputs are disposed only after SetKernelArguments has taken its
            // own reference to their storage. Disposing them earlier could free memory the
            // deferred kernel still reads.
            if (In0 is IVolatile iv0) iv0.Dispose();
            if (In1 is IVolatile iv1) iv1.Dispose();

            // make segment display data when required. 
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled) {
                // Retain keeps the awaiter alive while the logging event holds a reference to it.
                // The matching Release comes after the pending size has been released, so logging
                // cannot outlive the segment's setup.
                aw.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                // Releases the pending setup size, which lets the segment proceed. In both
                // branches this is the last setup step before returning.
                aw.ReleasePendingSize();
                aw.Release();
            } else
                aw.ReleasePendingSize();

            // Returns immediately. The array stays a placeholder until the completion action has
            // run.
            return ret;
        }
        #endregion
        #endregion

        #region 0-parameter grammar 
        /// <summary>
        /// Compose and run array kernel, then wait until parameter sweep completion.
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="In1T"></typeparam>
        /// <typeparam name="In2T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="In1"></param>
        /// <param name="In2">The third input parameter. The stated array-storage is passed as a <see cref="InArray{T}"/> leaf node</param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_3_1_0<In0T, In1T, In2T,
          Out0T>(BaseArray<In0T> In0, BaseArray<In1T> In1, BaseArray<In2T> In2,
              Func<InArray<In0T>, InArray<In1T>, InArray<In2T>, RetArray<Out0T>> work,
              ulong invocCount,
              [CallerMemberName] string origMemberName = "",
              [CallerFilePath] string origSourceFilePath = "",
              [CallerLineNumber] int origSourceLineNumber = 0
              ) {
            // if any input is scalar: run normally on CPU and return
            if (object.Equals(In0, null) || object.Equals(In1, null) || object.Equals(In2, null) ||
                isReadyScalar<In0T>(In0) && isReadyScalar<In1T>(In1) && isReadyScalar<In2T>(In2)) {
                // Immediate path for three inputs: the kernel runs synchronously when any input is
                // null or all three are ready scalars.
                return work(
                  ((In0 != null ? In0.GetIStorage() : null) as Storage<In0T>).AsInArray(),
                  ((In1 != null ? In1.GetIStorage() : null) as Storage<In1T>).AsInArray(),
                  ((In2 != null ? In2.GetIStorage() : null) as Storage<In2T>).AsInArray()
                  );
            }

            // start opring into parameter sweep mode 
            int paramsCount = 4;

            CompletedAwaiter aw = CompletedAwaiter.Create();
            // paramsCount is fixed at 4 here: three inputs plus Out0, because this overload has no
            // optional output.
            aw.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            // make name unique (maybe still not precise enough in many cases ...)
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;

            // prepare completion action 
            aw.m_completedAction = (aw) => {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    Storage<In0T> In0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<In1T> In1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    Storage<In2T> In2 = aw.InputStorages[2].GetStorage() as Storage<In2T>;
                    // Only one output slot is registered in this overload, so OutputStorages[0] is
                    // the only output read back.
                    Storage<Out0T> Out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    Out0.Assign2(work(In0.AsRetArray(),
                      In1.AsRetArray(),
                      In2.AsRetArray()
                      ));
                    aw.OnCompleted();
                }
            };

            // start actual work - increase the number of sweeps scheduled. 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = (a) => {
                // for all input and output args: pass back all memory to release 
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel();
            };
            // associate all arguments with the segment: store cloned params 
            // input 0:
            aw.SetKernelArguments(In0.GetIStorage()); // increase ref count in order to prevent complete release 
                                                      // input 1:
            aw.SetKernelArguments(In1.GetIStorage()); // increase ref count in order to prevent complete release 
                                                      // input 2:
            aw.SetKernelArguments(In2.GetIStorage()); // increase ref count in order to prevent complete release 
                                                      // no extra input. Output will follow. 

            // create return value for Out0 (with dummy (0-sized) storage attached)
            Storage<Out0T> Out0Val = null;
            Out0Val = Out0Val.CreateSegmentInternal();
            RetArray<Out0T> ret = Out0Val.GetRetArray();
            aw.SetKernelArguments(Out0Val, null, true);
            // Inputs are disposed only after all three have been registered as kernel arguments,
            // which keeps their storage referenced for the deferred run.
            if (In0 is IVolatile iv0) iv0.Dispose();
            if (In1 is IVolatile iv1) iv1.Dispose();
            if (In2 is IVolatile iv2) iv2.Dispose();

            // make segment display data when required. 
            aw.SetSetupCompleted();
            // Same pattern as in the other overloads: the awaiter is retained around logging and
            // released after the pending size is released.
            if (aw.Context.BinloggingEnabled) {
                aw.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                aw.ReleasePendingSize();
                aw.Release();
            } else
                aw.ReleasePendingSize();

            return ret;
        }
        #endregion

        #region 4-parameter grammar 
        /// <summary>
        /// Compose and run array kernel, then wait until parameter sweep completion.
        /// </summary>
        /// <typeparam name="In0T"></typeparam>
        /// <typeparam name="In1T"></typeparam>
        /// <typeparam name="In2T"></typeparam>
        /// <typeparam name="Out0T"></typeparam>
        /// <typeparam name="Out1T"></typeparam>
        /// <param name="In0"></param>
        /// <param name="In1"></param>
        /// <param name="In2">The third input parameter. The stated array-storage is passed as a <see cref="InArray{T}"/> leaf node</param>
        /// <param name="Out1">The second output param. May be null, if corresponding <see cref="OutArray{T}"/> leaf node is not being used.</param>
        /// <param name="work"></param>
        /// <param name="invocCount"></param>
        /// <param name="origMemberName"></param>
        /// <param name="origSourceFilePath"></param>
        /// <param name="origSourceLineNumber"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_3_2_0<In0T, In1T, In2T,
          Out0T, Out1T>(BaseArray<In0T> In0, BaseArray<In1T> In1, BaseArray<In2T> In2,
              OutArray<Out1T> Out1,
              Func<InArray<In0T>, InArray<In1T>, InArray<In2T>, OutArray<Out1T>, RetArray<Out0T>> work,
              ulong invocCount,
              [CallerMemberName] string origMemberName = "",
              [CallerFilePath] string origSourceFilePath = "",
              [CallerLineNumber] int origSourceLineNumber = 0
              ) {
            // if any input is scalar: run normally on CPU and return
            if (object.Equals(In0, null) || object.Equals(In1, null) || object.Equals(In2, null) ||
                isReadyScalar<In0T>(In0) && isReadyScalar<In1T>(In1) && isReadyScalar<In2T>(In2)) {
                // Immediate path: Out1 is handed to the kernel directly, because no deferred
                // copy-back is needed.
                return work(
                  ((In0 != null ? In0.GetIStorage() : null) as Storage<In0T>).AsInArray(),
                  ((In1 != null ? In1.GetIStorage() : null) as Storage<In1T>).AsInArray(),
                  ((In2 != null ? In2.GetIStorage() : null) as Storage<In2T>).AsInArray(),
                  Out1
                  );
            }

            // start opring into parameter sweep mode 
            int paramsCount = 5 - (object.Equals(Out1, null) ? 1 : 0);

            CompletedAwaiter aw = CompletedAwaiter.Create();
            // paramsCount is 5 with Out1 (three inputs, Out0 and Out1) and 4 without it.
            aw.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodInfo.GetCurrentMethod().Name;
            // make name unique (maybe still not precise enough in many cases ...)
            aw.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            aw.Context.InvocationIdent = invocCount;

            // prepare completion action 
            aw.m_completedAction = (aw) => {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    Storage<In0T> In0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<In1T> In1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    Storage<In2T> In2 = aw.InputStorages[2].GetStorage() as Storage<In2T>;
                    Storage<Out0T> Out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    Storage<Out1T> Out1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                    // Out1 is null when the caller passed none. The kernel then receives a null
                    // OutArray and no copy-back happens.
                    Array<Out1T> Out1Val = Storage<Out1T>.Create(Out1, true)?.GetLocalArray();
                    Out0.Assign2(work(In0.AsRetArray(),
                      In1.AsRetArray(),
                      In2.AsRetArray(),
                      (OutArray<Out1T>)Out1Val
                      ));
                    if (!object.Equals(Out1Val, null))
                        Out1.Assign3(Out1Val.Storage, false);
                    aw.OnCompleted();
                };
            };

            // start actual work - increase the number of sweeps scheduled. 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = (a) => {
                // for all input and output args: pass back all memory to release 
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel();
            };
            // associate all arguments with the segment: store cloned params 
            // input 0:
            aw.SetKernelArguments(In0.GetIStorage()); // increase ref count in order to prevent complete release 
                                                      // input 1:
            aw.SetKernelArguments(In1.GetIStorage()); // increase ref count in order to prevent complete release 
                                                      // input 2:
            aw.SetKernelArguments(In2.GetIStorage()); // increase ref count in order to prevent complete release 
                                                      // no extra input. Output will follow. 

            // create return value for Out0 (with dummy (0-sized) storage attached)
            Storage<Out0T> Out0Val = null;
            Out0Val = Out0Val.CreateSegmentInternal();
            RetArray<Out0T> ret = Out0Val.GetRetArray();
            aw.SetKernelArguments(Out0Val, null, true);
            // create output param Out1 (from ret or pass storage over)
            aw.SetKernelArguments(Out1?.GetIStorage(), null, true);
            // Volatile inputs are disposed only after every argument, including the outputs, has
            // been registered.
            if (In0 is IVolatile iv0) iv0.Dispose();
            if (In1 is IVolatile iv1) iv1.Dispose();
            if (In2 is IVolatile iv2) iv2.Dispose();

            // make segment display data when required. 
            aw.SetSetupCompleted();
            // Retain keeps the awaiter alive while the creation event is logged. The matching
            // Release follows after the pending size is released.
            if (aw.Context.BinloggingEnabled) {
                // log creation with awaiter retained
                aw.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks));
                aw.ReleasePendingSize();
                aw.Release();
            } else
                aw.ReleasePendingSize();

            return ret;
        }
        #endregion 
    }
}
