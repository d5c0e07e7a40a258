using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics.Core.StorageLayer
{
    // What the arrays need from their storage: element access by absolute offset and copies.
    public abstract partial class BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>The element at absolute offset <paramref name="offset"/> (in elements, base offset included).</summary>
        internal unsafe T ReadAt(long offset)
        {
            if (m_handles[0] is ManagedHostHandle<T> managed)
                return managed.Data[offset];
            return Unsafe.Read<T>((byte*)m_handles[0].Pointer + offset * SizeOfT);
        }

        internal unsafe void WriteAt(long offset, T value)
        {
            if (m_handles[0] is ManagedHostHandle<T> managed)
                managed.Data[offset] = value;
            else
                Unsafe.Write((byte*)m_handles[0].Pointer + offset * SizeOfT, value);
        }

        /// <summary>A dense copy of the elements, in the given storage order (column major by default), of the given size.</summary>
        internal StorageT Copy(Size newSize = null, StorageOrders order = StorageOrders.ColumnMajor)
        {
            var dims = new long[m_size.NumberOfDimensions];
            for (int d = 0; d < dims.Length; d++) dims[d] = m_size[d];
            var dest = Create(newSize ?? Size.Dense(dims, order));
            var destOffsets = dest.S.Iterate(order).GetEnumerator();
            foreach (long offset in m_size.Iterate(order))
            {
                destOffsets.MoveNext();
                dest.WriteAt(destOffsets.Current, ReadAt(offset));
            }
            return dest;
        }

        /// <summary>The elements as text: a header with the element type and size, then the rows of each
        /// matrix (the first two dimensions; one block per higher index), at most <paramref name="maxPerDimension"/>
        /// rows and columns and <paramref name="maxElements"/> elements.</summary>
        public System.Text.StringBuilder ToString(uint maxPerDimension, ulong maxElements, StorageOrders order)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append('<').Append(typeof(T).Name).Append("> ").Append(m_size).AppendLine();
            long rows = m_size[0], cols = m_size[1], blocks = m_size.NumberOfElements / Math.Max(rows * cols, 1);
            ulong shown = 0;
            for (long b = 0; b < blocks && m_size.NumberOfElements > 0; b++)
            {
                if (blocks > 1) sb.Append("(:,:,").Append(b).AppendLine(")");
                for (long r = 0; r < Math.Min(rows, maxPerDimension); r++)
                {
                    for (long c = 0; c < Math.Min(cols, maxPerDimension) && shown < maxElements; c++, shown++)
                        sb.Append(' ').Append(GetValue(r + c * rows + b * rows * cols));
                    if (cols > maxPerDimension) sb.Append(" ...");
                    sb.AppendLine();
                }
                if (rows > maxPerDimension) sb.AppendLine(" ...");
            }
            return sb;
        }
    }
}
