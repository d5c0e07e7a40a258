/*
 * Defers a three-input or four-input array function until its inputs are ready, and returns the
 * result array at once. Each Run method takes a pooled CompletedAwaiter and gives it a completion
 * action that unwraps the stored inputs, calls the work delegate and writes the results into the
 * output storages. It also gives the awaiter an allocation action that releases one pending kernel
 * per parameter. The method then registers the input storages and then the output storages, and
 * signals that setup is complete. If any input is null, or all inputs are ready scalars, work is
 * called directly instead.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;

using ILNumerics.Core.Arrays;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;

namespace ILNumerics.Core.Segments.Awaiter
{
    using Settings = ILNumerics.Settings;
    public partial class CompletedAwaiter : SegmentAwaiter,
        Global.ICacheable<CompletedAwaiter>
    {
        /// <summary>
        /// Calls ReleasePendingKernel once for each entry in InputStorages and once for each entry
        /// in OutputStorages, so a call with three inputs and two outputs releases five times.
        /// </summary>
        internal static Action<CompletedAwaiter> Allocation_NOOP = aw => { 
            foreach (var arrParam in aw.InputStorages) 
                aw.ReleasePendingKernel();
            foreach (var arrParam in aw.OutputStorages)
                aw.ReleasePendingKernel();
        };

        public CompletedAwaiter() :	base() { }

        /// <summary>
        /// Runs work with three inputs, a return value and two optional out parameters; the
        /// returned array is created before work has run and is filled when the awaiter's
        /// completion action executes.
        /// </summary>
        [SecuritySafeCritical]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RetArray<Out0T> Run_3_3_0
            <In0T, In1T, In2T,      /*in params*/
             Out0T, Out1T, Out2T    /*out params*/
            >(
            BaseArray<In0T> In0, BaseArray<In1T> In1, BaseArray<In2T> In2,
            OutArray<Out1T> Out1, OutArray<Out2T> Out2,
            Func<InArray<In0T>, InArray<In1T>, InArray<In2T>, 
                 OutArray<Out1T>, OutArray<Out2T>, RetArray<Out0T>> work,
            ulong invocCount,
            // ReSharper disable RedundantDefaultMemberInitializer
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = 0)
        // ReSharper restore RedundantDefaultMemberInitializer
        {
            // Fast path: with a null input, or when every input is already a ready scalar, no
            // awaiter is built and work runs synchronously on the caller's thread.
            if (Equals(In0, null) || Equals(In1, null) || Equals(In2, null) ||
                (isReadyScalar(In0) && isReadyScalar(In1) && isReadyScalar(In2)))
            {
                return work.Invoke((In0?.GetIStorage() as StorageLayer.Storage<In0T>).AsInArray(), 
                    (In1?.GetIStorage() as StorageLayer.Storage<In1T>).AsInArray(), 
                    (In2?.GetIStorage() as StorageLayer.Storage<In2T>).AsInArray(),
                    Out1, Out2);
            }

            // Counts three inputs, the return value and the two outs, minus each omitted out; for
            // example, with Out1 null and Out2 given, this is 6 - 1 - 0 = 5.
            var paramsCount = 6 
                                  - (Equals(Out1, null) ? 1 : 0) - (Equals(Out2, null) ? 1 : 0); 
            // Create takes an instance from the awaiter cache that ICacheable provides.
            CompletedAwaiter a = Create();
            a.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            // Builds a name from the delegate's method plus the caller location, for example
            // "Work[File.cs,42:Caller]".
            a.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            a.Name += "[" + origSourceFilePath + "," + origSourceLineNumber + ":" + origMemberName + "]";
            a.Context.InvocationIdent = invocCount;

            // Runs later, once the inputs are available; the indexes match the order in which
            // SetKernelArguments registers inputs and outputs below.
            a.m_completedAction = aw =>
            {
                // Holds the lock release for the whole body, so reading storages, running work and
                // calling OnCompleted happen inside one scope.
                using (var releaseLock = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    StorageLayer.Storage<In0T> wi0Tstorage = aw.InputStorages[0].GetStorage() as StorageLayer.Storage<In0T>;
                    StorageLayer.Storage<In1T> wi1Tstorage = aw.InputStorages[1].GetStorage() as StorageLayer.Storage<In1T>;
                    StorageLayer.Storage<In2T> wi2Tstorage = aw.InputStorages[2].GetStorage() as StorageLayer.Storage<In2T>;
                    StorageLayer.Storage<Out0T> wo0Tstorage = aw.OutputStorages[0].GetStorage() as StorageLayer.Storage<Out0T>;
                    StorageLayer.Storage<Out1T> wo1Tstorage = aw.OutputStorages[1]?.GetStorage() as StorageLayer.Storage<Out1T>;
                    StorageLayer.Storage<Out2T> wo2Tstorage = aw.OutputStorages[2]?.GetStorage() as StorageLayer.Storage<Out2T>;

                    // Wraps an existing Out1 storage in a local array for work to write into; when
                    // Out1 was omitted the storage is null and the ?. yields a null array.
                    var wo1array = StorageLayer.BaseStorage<Out1T, Array<Out1T>, InArray<Out1T>, OutArray<Out1T>, RetArray<Out1T>, StorageLayer.Storage<Out1T>>.Create(wo1Tstorage, true)?
                                       .GetLocalArray(false);
                    var wo2array = StorageLayer.BaseStorage<Out2T, Array<Out2T>, InArray<Out2T>, OutArray<Out2T>, RetArray<Out2T>, StorageLayer.Storage<Out2T>>.Create(wo2Tstorage, true)?
                                       .GetLocalArray(false);
                    
                    // outs: assign the RetArrays
                    wo0Tstorage.Assign2(work(wi0Tstorage.AsRetArray(), wi1Tstorage.AsRetArray(), wi2Tstorage.AsRetArray(),
                        wo1array, wo2array));

                    // Copies what work wrote to each out array back into the storage that was
                    // registered for it; omitted outs are skipped.
                    if (!Equals(wo1array, null))
                        wo1Tstorage.Assign3(wo1array.Storage, false); 
                    if (!Equals(wo2array, null))
                        wo2Tstorage.Assign3(wo2array.Storage, false); 

                    // Called only after every output storage is assigned, so whatever OnCompleted
                    // triggers sees the finished results.
                    aw.OnCompleted();
                }
            };

            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // Releases one pending kernel per counted parameter, which uses the same paramsCount
            // passed to Init.
            a.m_allocateBuffersAction = aw =>
            {
                for (int out_cnt = 0; out_cnt < paramsCount; out_cnt++)
                {
                    aw.ReleasePendingKernel();
                }
            };

            // Inputs are registered with false and outputs with true, and the order of these calls
            // sets the InputStorages and OutputStorages indexes the completion action reads.
            a.SetKernelArguments(In0.GetIStorage(), null, false);
            a.SetKernelArguments(In1.GetIStorage(), null, false);
            a.SetKernelArguments(In2.GetIStorage(), null, false);

            // create storage for output
            StorageLayer.Storage<Out0T> outStorage = null;
            // Calls CreateSegmentInternal on a null-typed variable so that it creates a new Out0T
            // storage; its RetArray is the value this method returns.
            outStorage = outStorage.CreateSegmentInternal();
            var outArr0T = outStorage.GetRetArray();
            a.SetKernelArguments(outStorage, null, true);
            // An omitted out is still registered, as null, so OutputStorages[1] and [2] keep their
            // positions.
            a.SetKernelArguments(Out1?.GetIStorage(), null, true);
            a.SetKernelArguments(Out2?.GetIStorage(), null, true);

            (In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            (In2 as IVolatile)?.Dispose();

            // Volatile inputs are disposed only after their storages are registered with the
            // awaiter; setup is then marked complete.
            a.SetSetupCompleted();

            // With binary logging on, Retain and Release bracket the log call and
            // ReleasePendingSize, so the awaiter holds an extra reference while it is passed to
            // the logger.
            if (a.Context.BinloggingEnabled)
            {
                a.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(a, work.Method.Name, a.StartedTicks));
                a.ReleasePendingSize();
                a.Release();
            }
            else
            {
                a.ReleasePendingSize();
            }
            // Returned before work has necessarily run; its storage receives the result through
            // Assign2 in the completion action.
            return outArr0T;
        }

        /// <summary>
        /// Four-input, single-output variant of Run_3_3_0 that follows the same steps, without out
        /// parameters or their copy-back.
        /// </summary>
        [SecuritySafeCritical]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RetArray<Out0T> Run_4_1_0
            <In0T, In1T, In2T, In3T, /*in params*/
             Out0T    /*out params*/
            >(
            BaseArray<In0T> In0, BaseArray<In1T> In1, BaseArray<In2T> In2, BaseArray<In3T> In3,
            Func<InArray<In0T>, InArray<In1T>, InArray<In2T>, InArray<In3T>, RetArray<Out0T>> work,
            ulong invocCount,
            // ReSharper disable RedundantDefaultMemberInitializer
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = 0)
            // ReSharper restore RedundantDefaultMemberInitializer
        {
            // Same fast path as above: any null input or all four ready scalars call work
            // directly.
            if (Equals(In0, null) || Equals(In1, null) || Equals(In2, null) || Equals(In3, null) ||
                    (isReadyScalar(In0) && isReadyScalar(In1) && isReadyScalar(In2) && isReadyScalar(In3)))
            {
                return work.Invoke((In0?.GetIStorage() as StorageLayer.Storage<In0T>).AsInArray(), 
                                        (In1?.GetIStorage() as StorageLayer.Storage<In1T>).AsInArray(), 
                                        (In2?.GetIStorage() as StorageLayer.Storage<In2T>).AsInArray(), 
                                        (In3?.GetIStorage() as StorageLayer.Storage<In3T>).AsInArray());
            }

            // Fixed at four inputs plus the return value, because this variant has no optional
            // outs.
            var paramsCount = 5;
            CompletedAwaiter a = Create();
            a.Init<byte, Func<byte>>(null, null, paramCount: paramsCount);

            a.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            a.Name += "[" + origSourceFilePath + "," + origSourceLineNumber + ":" + origMemberName + "]";
            a.Context.InvocationIdent = invocCount;

            // Reads InputStorages[0..3] and OutputStorages[0] in the order they are registered
            // below, stores the result of work and then completes.
            a.m_completedAction = aw =>
            {
                using (var releaseLock = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    StorageLayer.Storage<In0T> wi0Tstorage = aw.InputStorages[0].GetStorage() as StorageLayer.Storage<In0T>;
                    StorageLayer.Storage<In1T> wi1Tstorage = aw.InputStorages[1].GetStorage() as StorageLayer.Storage<In1T>;
                    StorageLayer.Storage<In2T> wi2Tstorage = aw.InputStorages[2].GetStorage() as StorageLayer.Storage<In2T>;
                    StorageLayer.Storage<In3T> wi3Tstorage = aw.InputStorages[3].GetStorage() as StorageLayer.Storage<In3T>;
                    StorageLayer.Storage<Out0T> wo0Tstorage = aw.OutputStorages[0].GetStorage() as StorageLayer.Storage<Out0T>;
        
                    // outs: assign the RetArrays
                    wo0Tstorage.Assign2(work(wi0Tstorage.AsRetArray(), wi1Tstorage.AsRetArray(), wi2Tstorage.AsRetArray(), wi3Tstorage.AsRetArray()));

                    aw.OnCompleted();
                }
            };

            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            a.m_allocateBuffersAction = aw =>
            {
                for (int out_cnt = 0; out_cnt < paramsCount; out_cnt++)
                {
                    aw.ReleasePendingKernel();
                }
            };

            a.SetKernelArguments(In0.GetIStorage(), null, false);
            a.SetKernelArguments(In1.GetIStorage(), null, false);
            a.SetKernelArguments(In2.GetIStorage(), null, false);
            a.SetKernelArguments(In3.GetIStorage(), null, false);

            // create storage for output
            StorageLayer.Storage<Out0T> outStorage = null;
            // The new storage is registered as the only output, so it is OutputStorages[0] in the
            // completion action.
            outStorage = outStorage.CreateSegmentInternal();
            var outArr0T = outStorage.GetRetArray();
            a.SetKernelArguments(outStorage, null, true);

            (In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            (In2 as IVolatile)?.Dispose();
            (In3 as IVolatile)?.Dispose();

            a.SetSetupCompleted();

            // Logs the creation event under an extra reference, as in Run_3_3_0; without logging,
            // only the pending size is released.
            if (a.Context.BinloggingEnabled)
            {
                a.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(a, work.Method.Name, a.StartedTicks));
                a.ReleasePendingSize();
                a.Release();
            }
            else
            {
                a.ReleasePendingSize();
            }
            // The caller gets this array immediately, and it holds the work result once the
            // completion action has assigned it.
            return outArr0T;
        }
    }
}
