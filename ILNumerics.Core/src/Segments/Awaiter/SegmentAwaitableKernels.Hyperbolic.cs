/*
 * Runs numerical kernels synchronously for a CompletedAwaiter, with one nested generic class per
 * kernel signature: one, two or three input arrays, zero to two extra out arrays, and up to eight
 * scalar parameters. Each class holds a work delegate and a paramsCount. Where a class has
 * methods, the first one does the work inside a SegmentLock.Release scope. It reads the awaiter's
 * input and output storages by index, unboxes aw.Workload into a value tuple of the scalar types,
 * calls work, stores the result in output storage 0, copies any out arrays back, and then calls
 * aw.OnCompleted. The second method calls aw.ReleasePendingKernel(false) paramsCount times. The
 * storages and Workload must be set on the awaiter before the first method runs.
 */
using ILNumerics.Core.Internal;

namespace ILNumerics.Core.Segments.Awaiter {

    public partial class CompletedAwaiter : SegmentAwaiter, Global.ICacheable<CompletedAwaiter> {
        #region SynchronousTasks

        #region 1D

        private sealed partial class gv<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T> {

            /// <summary>
            /// Runs the single-input, five-scalar kernel. Input storage 0 is wrapped as a return
            /// array and passed to work with the five unboxed scalars. The array work returns
            /// becomes the content of output storage 0.
            /// </summary>
            internal void ws(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                // The using block disposes the SegmentLock only after OnCompleted has run, so
                // completion is reported while the scope is still open. The logging flag from the
                // awaiter's threading context is passed through to it.
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    // The as casts give null when a storage's element type differs from In0T or
                    // Out0T. The generic arguments therefore have to match the storages the
                    // awaiter was built with.
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    // Workload is typed object, so this is an unboxing conversion. It succeeds
                    // only if the boxed value is exactly a ValueTuple of Sc0T..Sc4T in this order;
                    // otherwise it throws InvalidCastException, and a null Workload throws
                    // NullReferenceException. Item1 holds Sc0T and Item5 holds Sc4T.
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T))aw.Workload;
                    // Assign2 stores the array returned by work into output storage 0. This
                    // happens before OnCompleted, so the result is in place when completion is
                    // reported.
                    outS.Assign2(work(In0S.AsRetArray(), ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5));
                    // Completion is the last step, after every output has been written.
                    aw.OnCompleted();
                }
            }

            /// <summary>
            /// Calls ReleasePendingKernel(false) once per counted parameter; for example,
            /// paramsCount 3 makes three calls. A paramsCount of zero or less makes no call at all.
            /// </summary>
            internal void wt(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Same flow as the five-scalar kernel, but with a six-element scalar tuple.
        /// </summary>
        private sealed class gw<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T> {
            /// <summary>
            /// Takes the input array first and then the six scalars in tuple order. Its return
            /// value fills output storage 0.
            /// </summary>
            public System.Func<ILNumerics.InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, ILNumerics.RetArray<Out0T>> work;
            /// <summary>
            /// Sets how many times wv calls ReleasePendingKernel(false).
            /// </summary>
            public int paramsCount;

            internal void wu(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    // Sc0T..Sc5T must match the boxed tuple's element types exactly. A tuple with
                    // equal values but, say, int where long is expected still fails to unbox.
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T))aw.Workload;
                    outS.Assign2(work(In0S.AsRetArray(), ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5, ws.Item6));
                    aw.OnCompleted();
                }
            }

            /// <summary>
            /// Uses the same release loop as the other kernels, driven only by paramsCount.
            /// </summary>
            internal void wv(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Seven-scalar variant. Seven is the most elements a flat ValueTuple holds, so
        /// Item1..Item7 cover every scalar.
        /// </summary>
        private sealed class gx<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T> {
            public System.Func<ILNumerics.InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void ww(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    // Unboxing again requires the exact seven-type tuple Sc0T..Sc6T.
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T))aw.Workload;
                    outS.Assign2(work(In0S.AsRetArray(), ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5, ws.Item6, ws.Item7));
                    aw.OnCompleted();
                }
            }

            internal void wx(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Eight-scalar variant, the widest single-input kernel here.
        /// </summary>
        private sealed class gy<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T> {
            public System.Func<ILNumerics.InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void wy(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    // A value tuple of eight elements is laid out as seven items plus a nested
                    // Rest tuple that holds the eighth.
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T))aw.Workload;
                    // The eighth scalar, Sc7T, is therefore read from ws.Rest.Item1 rather than
                    // from the outer tuple.
                    outS.Assign2(work(In0S.AsRetArray(), ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5, ws.Item6, ws.Item7, ws.Rest.Item1));
                    aw.OnCompleted();
                }
            }

            internal void wz(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        #endregion

        #region 1D, Out[1]
        /// <summary>
        /// Single-input kernels that also fill one optional out array of type Out1T alongside the
        /// returned Out0T array. This class has three scalars; its siblings up to hh have four to
        /// eight.
        /// </summary>
        private sealed class hc<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T> {
            /// <summary>
            /// The argument order is input array, out array, then scalars. The returned array goes
            /// to output storage 0 and the out array to output storage 1.
            /// </summary>
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xg(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    // The null-conditional lets output slot 1 be empty, in which case Out1S is
                    // null.
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    var ws = ((Sc0T, Sc1T, Sc2T))aw.Workload;
                    // Create's result is also null-checked, so out1A may be null. In that case
                    // work receives a null out array and the copy-back below is skipped.
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    // work has to run before the copy-back below, because it is what writes into
                    // out1A.
                    outS.Assign2(work(In0S.AsRetArray(), out1A, ws.Item1, ws.Item2, ws.Item3));
                    // object.Equals with null is a reference test that bypasses any == overload on
                    // the array type. When out1A exists, Assign3 moves its storage into output
                    // storage 1.
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xh(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Four-scalar version of the one-out-array kernel; the steps are identical to hc.
        /// </summary>
        private sealed class hd<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xi(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    // The boxed Workload must be exactly a four-element tuple Sc0T..Sc3T.
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    outS.Assign2(work(In0S.AsRetArray(), out1A, ws.Item1, ws.Item2, ws.Item3, ws.Item4));
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xj(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Five-scalar version of the one-out-array kernel.
        /// </summary>
        private sealed class he<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xk(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    outS.Assign2(work(In0S.AsRetArray(), out1A, ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5));
                    // Output slot 1 receives data only when the local out array was created.
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xl(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Six-scalar version of the one-out-array kernel.
        /// </summary>
        private sealed class hf<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xm(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    outS.Assign2(work(In0S.AsRetArray(), out1A, ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5, ws.Item6));
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xn(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Seven-scalar version of the one-out-array kernel; all scalars still fit in a flat tuple.
        /// </summary>
        private sealed class hg<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xo(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    outS.Assign2(work(In0S.AsRetArray(), out1A, ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5, ws.Item6, ws.Item7));
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xp(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }

        /// <summary>
        /// Eight-scalar version of the one-out-array kernel.
        /// </summary>
        private sealed class hh<In0T, Out0T, Out1T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xq(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    var ws = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    // As in gy, the eighth scalar is read from ws.Rest.Item1.
                    outS.Assign2(work(In0S.AsRetArray(), out1A, ws.Item1, ws.Item2, ws.Item3, ws.Item4, ws.Item5, ws.Item6, ws.Item7, ws.Rest.Item1));
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xr(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }
        #endregion

        #region 1D, Out[2]

        /// <summary>
        /// Single input with two optional out arrays, Out1T and Out2T, and two scalars. Each out
        /// array is handled on its own, so either slot may be empty.
        /// </summary>
        private sealed class hl<In0T, Out0T, Out1T, Out2T, Sc0T, Sc1T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.OutArray<Out1T>, ILNumerics.OutArray<Out2T>, Sc0T, Sc1T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void xw(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    // Out2S is null when output slot 2 is empty, just as with slot 1.
                    var Out2S = aw.OutputStorages[2]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out2T>;
                    var ws = ((Sc0T, Sc1T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    // Both local out arrays are prepared before work is called, because the
                    // delegate takes them as arguments in the order out1A, out2A.
                    var out2A = ILNumerics.Core.StorageLayer.Storage<Out2T>.Create(Out2S, true)?.GetLocalArray();
                    outS.Assign2(work(In0S.AsRetArray(), out1A, out2A, ws.Item1, ws.Item2));
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    // Each copy-back depends only on its own array. For example, with slot 1 empty
                    // and slot 2 present, only Out2S receives data.
                    if (!object.Equals(out2A, null)) Out2S.Assign3(out2A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void xx(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }
        #endregion

        #region 2D, Out[1]

        /// <summary>
        /// Two input arrays, one optional out array and two scalars.
        /// </summary>
        private sealed class hw<In0T, In1T, Out0T, Out1T, Sc0T, Sc1T> {
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.InArray<In1T>, ILNumerics.OutArray<Out1T>, Sc0T, Sc1T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;

            internal void ys(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                using (SegmentLock al = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var In0S = aw.InputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In0T>;
                    // The second input comes from input slot 1 and must hold In1T elements for the
                    // cast to succeed.
                    var In1S = aw.InputStorages[1].GetStorage() as ILNumerics.Core.StorageLayer.Storage<In1T>;
                    var outS = aw.OutputStorages[0].GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out0T>;
                    var Out1S = aw.OutputStorages[1]?.GetStorage() as ILNumerics.Core.StorageLayer.Storage<Out1T>;
                    var ws = ((Sc0T, Sc1T))aw.Workload;
                    var out1A = ILNumerics.Core.StorageLayer.Storage<Out1T>.Create(Out1S, true)?.GetLocalArray();
                    // Both inputs are passed as return arrays in slot order, followed by the out
                    // array and then the scalars.
                    outS.Assign2(work(In0S.AsRetArray(), In1S.AsRetArray(), out1A, ws.Item1, ws.Item2));
                    if (!object.Equals(out1A, null)) Out1S.Assign3(out1A.Storage);
                    aw.OnCompleted();
                }
            }

            internal void yt(ILNumerics.Core.Segments.Awaiter.CompletedAwaiter aw)
            {
                for (int i = 0; i < paramsCount; ++i)
                    aw.ReleasePendingKernel(false);
            }
        }
        #endregion

        #region 3D, Out[2]

        private sealed partial class hz<In0T, In1T, In2T, Out0T, Out1T, Out2T> {
            /// <summary>
            /// Three input arrays followed by two out arrays, with no scalar parameters, returning
            /// an Out0T array.
            /// </summary>
            public System.Func<ILNumerics.InArray<In0T>, ILNumerics.InArray<In1T>, ILNumerics.InArray<In2T>, ILNumerics.OutArray<Out1T>, ILNumerics.OutArray<Out2T>, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;
        }

        #endregion

        #endregion
    }
}
