using System;

namespace ILNumerics
{
    public sealed partial class Size
    {
        long[] m_bsd;

        /// <summary>
        /// The base size descriptor (BSD) of this size, as the segment kernels read it: [0] the number of
        /// dimensions d, [1] the number of elements, [2] the base offset (elements), [3 .. 3+d) the
        /// dimension lengths and [3+d .. 3+2d) the strides (elements). The memory stays put and valid while
        /// this size lives. The header and lengths are refreshed on each call; the strides only on the first
        /// call and if <paramref name="updateStrides"/> is true, so strides configured for broadcasting
        /// (Helper.BC_configureFinalize) are kept until then.
        /// </summary>
        public unsafe long* GetBSD(bool updateStrides = default)
        {
            int d = m_dims.Length;
            if (m_bsd == null)
            {
                m_bsd = GC.AllocateArray<long>(3 + 2 * d, pinned: true);
                updateStrides = true;
            }
            m_bsd[0] = d;
            m_bsd[1] = NumberOfElements;
            m_bsd[2] = BaseOffset;
            for (int i = 0; i < d; i++)
            {
                m_bsd[3 + i] = m_dims[i];
                if (updateStrides) m_bsd[3 + d + i] = m_strides[i];
            }
            fixed (long* p = m_bsd) return p;
        }
    }
}
