using System;

namespace ILNumerics {
    /// <summary>
    /// Storage orders available in ILNumerics arrays.
    /// </summary>
    public enum StorageOrders : ulong {

        /// <summary>
        /// Memory layout which reserves all elements per column adjacent in memory.
        /// </summary>
        /// <remarks>
        /// Column major storage layout directly resembles the MATLAB® data model, which is preferably used for 
        /// matriced based algorithms. On the downside, matrix multiplications usually access data in row major
        /// order, and some algorithms similarily spend more time on vertical than on horizontal incremental operations.
        /// </remarks>
        ColumnMajor = 1,

        /// <summary>
        /// Memory layout which reserves all elements per row adjacent in memory.
        /// </summary>
        /// <remarks>
        /// Preferably used for C programming languages and algorithms which need fast incremental access along one
        /// row. (Normally slow access to individual columns.)
        /// </remarks>
        RowMajor = 2, 

        /// <summary>
        /// The actual order of elements in memory is internal
        /// </summary>
        Other=4
    }
}
