using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Arrays
{
    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>
        /// A scalar as an array: the segmenter passes the operands of a segment that become arrays only
        /// through an implicit conversion (2 in 2 * A) as arrays to the segment's Run function, whose
        /// parameters are of this type.
        /// </summary>
        public static implicit operator ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>(ElementT value) => Create<RetT>(BaseStorage<ElementT, LocalT, InT, OutT, RetT, StorageT>.Create(value));
    }
}
