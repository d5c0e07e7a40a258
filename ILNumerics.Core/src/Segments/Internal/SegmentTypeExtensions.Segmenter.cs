using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Internal
{
    public static partial class SegmentTypeExtensions
    {
        /// <summary>
        /// The assignment A = value of a local array variable, as the segmenter writes the
        /// initialization of a declared array: <paramref name="A"/> becomes a local array over the
        /// storage of <paramref name="value"/> (or null if it is null), as the implicit conversion to
        /// the local array type makes it.
        /// </summary>
        public static void Assign<T, LocalT, InT, OutT, RetT, StorageT>(ref LocalT A, ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT> value)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        {
            A = value?.Share().CreateArray<LocalT>();
        }
    }
}
