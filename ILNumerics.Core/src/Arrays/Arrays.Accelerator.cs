using ILNumerics.Core.MemoryLayer;

namespace ILNumerics.Core.Arrays
{
    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>The storage of this array.</summary>
        public StorageT GetStorage() => m_storage;

        /// <summary>
        /// True if this array is computed already (no awaiter pending) and holds a single element on the host:
        /// <paramref name="value"/> gets the element and <paramref name="ndims"/> grows to its number of dimensions.
        /// </summary>
        public unsafe bool IsReadyAndScalar(out ElementT value, ref uint ndims)
        {
            value = default;
            var state = m_storage.GetStateRetained();
            if (state != null)
            {
                state.Release();
                return false;
            }
            var size = m_storage.GetSizeInternal();
            if (size.NumberOfElements != 1 || !(m_storage.GetHandlesInternal()?[0] is NativeHostHandle host))
                return false;
            value = System.Runtime.CompilerServices.Unsafe.Read<ElementT>((byte*)host.Pointer + size.BaseOffset * System.Runtime.CompilerServices.Unsafe.SizeOf<ElementT>());
            if (ndims < size.NumberOfDimensions) ndims = (uint)size.NumberOfDimensions;
            return true;
        }
    }
}
