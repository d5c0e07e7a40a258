using System;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Segments.BuiltIn {

    /// <summary>
    /// The built-in segment that the segmenter puts in place of writing a subarray: A[i0, i1, ...] = V
    /// becomes SR1.Instance.Run(V, A, null, invocCount: n, i0, i1, ...), or, where all indices are
    /// scalar integers, SR1.Instance.Run(V, A, _params&lt;long&gt;.Get(i0, i1, ...), null, invocCount: n).
    /// A scalar V comes cast to a return array.
    /// </summary>
    public sealed class SR1 {

        public static readonly SR1 Instance = new SR1();

        private SR1() { }

        /// <summary>Writes <paramref name="value"/> to the positions of <paramref name="A"/> that the indices select, as A[indices] = value does.</summary>
        public void Run<T, LocalT, InT, OutT, RetT, StorageT>(ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT> value, Mutable<T, LocalT, InT, OutT, RetT, StorageT> A,
                BaseArray reuse, ulong invocCount, params BaseArray[] indices)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new() {
            A.SetRange(value, indices);
        }

        /// <summary>Writes <paramref name="value"/> to the position of <paramref name="A"/> that the scalar indices select.</summary>
        public void Run<T, LocalT, InT, OutT, RetT, StorageT>(ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT> value, Mutable<T, LocalT, InT, OutT, RetT, StorageT> A,
                Span<long> indices, BaseArray reuse, ulong invocCount)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new() {
            A.SetRange(value, GR1.Indices(indices, null));
        }
    }
}
