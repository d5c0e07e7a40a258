/*
 * Runs a three-input, three-output operation directly on the calling thread for a
 * CompletedAwaiter, without scheduling kernels. yy unpacks the awaiter's typed input and output
 * storages, calls work and writes its results into the output storages before signalling
 * completion. yz releases one pending kernel per parameter. Outputs one and two are optional.
 */
namespace ILNumerics.Core.Segments.Awaiter {
    using System;
    using System.Security;
    using ILNumerics;
    using ILNumerics.Core.Internal;
    using ILNumerics.Core.Global;
    using ILNumerics.Core.Logging.Events;
    using ILNumerics.Core.MemoryLayer;
    using static ILNumerics.Core.Segments.SegmentLock;
    using Core.StorageLayer;


    /// <summary>
    /// Implementation of SegmentAwaiter with no real work to do.<br />
    /// Used in cases, where no kernels need to run.<br />
    /// Class may take care of copying 'prematurely' completed data. See class
    /// LazyAlikeSegment for explanation.
    /// </summary>
    public partial class CompletedAwaiter: SegmentAwaiter, ICacheable<CompletedAwaiter> {

        private sealed partial class hz<In0T, In1T, In2T, Out0T, Out1T, Out2T> {
            internal void yy(CompletedAwaiter aw) {
                // The segment lock is released for the body of this block, while the storages are
                // read and work runs.
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    Storage<In0T> inStgC0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    Storage<In1T> inStgC1 = aw.InputStorages[1].GetStorage() as Storage<In1T>;
                    Storage<In2T> inStgC2 = aw.InputStorages[2].GetStorage() as Storage<In2T>;
                    Storage<Out0T> outStgC0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // The null-conditional access lets an empty optional output slot become a null
                    // storage instead of throwing.
                    Storage<Out1T> outStgC1 = aw.OutputStorages[1]?.GetStorage() as Storage<Out1T>;
                    Storage<Out2T> outStgC2 = aw.OutputStorages[2]?.GetStorage() as Storage<Out2T>;
                    // outC1 stays null when Create yields nothing, so work gets a null array for
                    // that absent output.
                    Array<Out1T> outC1 = Storage<Out1T>.Create(outStgC1, true)?.GetLocalArray(false);
                    Array<Out2T> outC2 = Storage<Out2T>.Create(outStgC2, true)?.GetLocalArray(false);
                    outStgC0.Assign2(work(
                        inStgC0.AsRetArray(),
                        inStgC1.AsRetArray(),
                        inStgC2.AsRetArray(),
                        outC1,
                        outC2));
                    // Only optional outputs that were created have their storage assigned back
                    // after work has filled them.
                    if (!Equals(outC1, null))
                        outStgC1.Assign3(outC1.Storage, false);
                    if (!Equals(outC2, null)) 
                        outStgC2.Assign3(outC2.Storage, false);
                    // Completion is signalled only after every output has been assigned.
                    aw.OnCompleted();
                }
            }
            internal void yz(CompletedAwaiter a) {
                // Calls ReleasePendingKernel paramsCount times, once per parameter.
                for (int i = 0; i < paramsCount; ++i)
                    a.ReleasePendingKernel();
            }
        }
    }
}
