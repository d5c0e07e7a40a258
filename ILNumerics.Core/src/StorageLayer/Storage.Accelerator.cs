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
    }
}
