using System;

namespace ILNumerics.Core.MemoryLayer
{
    public abstract partial class MemoryHandle
    {
        /// <summary>Copies <paramref name="bytes"/> bytes of this host buffer, from byte <paramref name="offset"/> on, to
        /// <paramref name="destination"/> at byte <paramref name="destinationOffset"/>. <paramref name="reserved"/> is not used.</summary>
        public unsafe void CopyTo(long offset, MemoryHandle destination, long destinationOffset, long reserved, IntPtr bytes)
        {
            if (offset + (long)bytes > (long)Size || destinationOffset + (long)bytes > (long)destination.Size)
                throw new ArgumentOutOfRangeException(nameof(bytes), "the copy reaches past the end of a buffer");
            Buffer.MemoryCopy((byte*)Pointer + offset, (byte*)destination.Pointer + destinationOffset, (long)destination.Size - destinationOffset, (long)bytes);
        }
    }
}
