using System;

namespace ILNumerics.Core.Misc
{
    /// <summary>
    /// Per thread state of the single threaded quicksorts: the stack of chunks (lo, hi) still to be sorted.
    /// </summary>
    public sealed class QuickSortThreadingContext
    {
        [ThreadStatic] static QuickSortThreadingContext s_local;

        /// <summary>The context of the calling thread.</summary>
        public static QuickSortThreadingContext Local => s_local ??= new QuickSortThreadingContext();

        long[] m_chunks = new long[2 * 64];

        /// <summary>Number of chunks on the stack; setting 0 discards them.</summary>
        public int QuickSortChunksCount { get; set; }

        public void PushQuickSortChunk(long lo, long hi)
        {
            if (2 * QuickSortChunksCount + 2 > m_chunks.Length)
                Array.Resize(ref m_chunks, 2 * m_chunks.Length);
            m_chunks[2 * QuickSortChunksCount] = lo;
            m_chunks[2 * QuickSortChunksCount + 1] = hi;
            QuickSortChunksCount++;
        }

        public bool PopQuickSortChunk(out long lo, out long hi)
        {
            if (QuickSortChunksCount == 0)
            {
                lo = hi = 0;
                return false;
            }
            QuickSortChunksCount--;
            lo = m_chunks[2 * QuickSortChunksCount];
            hi = m_chunks[2 * QuickSortChunksCount + 1];
            return true;
        }
    }
}
