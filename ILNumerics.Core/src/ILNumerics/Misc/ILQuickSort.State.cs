using System;
using System.Collections.Generic;

namespace ILNumerics.Misc {
    public partial class ILQuickSort {
        /// <summary>
        /// A range [lo, hi] still to be sorted, handed to a worker thread or kept on the stack.
        /// </summary>
        struct ILQuickSortQueueItemData {
            public int lo, hi;
        }

        /// <summary>
        /// Ranges still to be sorted by the calling thread. Each thread (the caller and every worker)
        /// keeps its own.
        /// </summary>
        [ThreadStatic] static Stack<ILQuickSortQueueItemData> s_quickSortStackMT;

        /// <summary>
        /// Number of sorts running: the caller's own plus its queued workers. The caller waits for it to
        /// drop to 0.
        /// </summary>
        static int s_threadCount;
    }

    /// <summary>
    /// Source of the work arrays of the sorts.
    /// </summary>
    internal sealed class ILMemoryPool {
        internal static readonly ILMemoryPool Pool = new ILMemoryPool();

        internal T[] New<T>(long n) {
            return new T[n];
        }
    }
}
