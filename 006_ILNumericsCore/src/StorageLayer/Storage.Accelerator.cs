using System.Linq;
using ILNumerics.Core.Arrays;

namespace ILNumerics.Core.StorageLayer
{
    /// <summary>A storage whose size the segment sets (see <see cref="Segment{ApiT}"/>.setOutputSize).</summary>
    internal interface ISizeSettable
    {
        void SetSizeInternal(Size size);
    }

    public abstract partial class BaseStorage<T, LocalT, InT, OutT, RetT, StorageT> : ISizeSettable
    {
        void ISizeSettable.SetSizeInternal(Size size)
        {
            m_size = size;
        }

        /// <summary>A new storage holding the single element <paramref name="value"/>, with <paramref name="ndims"/> dimensions (at least 1).</summary>
        public static unsafe StorageT Create(T value, uint ndims)
        {
            var ret = Create(new Size(Enumerable.Repeat(1L, (int)System.Math.Max(1, ndims)).ToArray()));
            System.Runtime.CompilerServices.Unsafe.Write((void*)ret.m_handles[0].Pointer, value);
            return ret;
        }
    }
}
