using System;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Segments.BuiltIn {

    /// <summary>
    /// The built-in segment that the segmenter puts in place of reading a subarray: A[i0, i1, ...]
    /// becomes GR1.Instance.Run(A, null, i0, i1, ...), or, where all indices are scalar integers,
    /// GR1.Instance.Run(A, _params&lt;long&gt;.Get(i0, i1, ...), null).
    /// </summary>
    public sealed class GR1 {

        public static readonly GR1 Instance = new GR1();

        private GR1() { }

        /// <summary>The subarray of <paramref name="A"/> that the indices select, as A[indices] gives it.</summary>
        public RetT Run<T, LocalT, InT, OutT, RetT, StorageT>(ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT> A, Span<long> longIndices, params BaseArray[] indices)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new() {
            return A[Indices(longIndices, indices)];
        }

        /// <summary>The scalar indices as index arrays, if there are any; else <paramref name="indices"/>.</summary>
        internal static BaseArray[] Indices(Span<long> longIndices, BaseArray[] indices) {
            if (longIndices.IsEmpty)
                return indices;
            var result = new BaseArray[longIndices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = longIndices[i];
            return result;
        }
    }
}
