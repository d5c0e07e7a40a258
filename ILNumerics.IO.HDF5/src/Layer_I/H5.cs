using System;
using System.Runtime.InteropServices;
using System.Security;
using size_t = System.UInt64;
using hsize_t = System.UInt64;
using hid_t = System.Int32;
using herr_t = System.Int32;
using hssize_t = System.Int64;
using hsize_t_ptr = System.UInt64;


namespace ILNumerics.IO.HDF5.Layer_I
{
    #region H5 definitions
    /// <summary>
    /// Holds the library-wide entry points and the shared enums; all members are static P/Invoke
    /// declarations or nested types, so the class is never instantiated.
    /// </summary>
    public sealed unsafe class H5
    {
        /* Library initializer / shutdown */
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5open();
        /// <summary>
        /// Releases every identifier and cached resource the library holds; any hid_t obtained
        /// earlier is not to be used after this returns.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5close();
        /// <summary>
        /// Must be called before the library initializes itself to have effect; it stops the
        /// library registering its own exit-time cleanup, so the managed side has to call H5close
        /// explicitly.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5dont_atexit();
        /// <summary>
        /// Frees memory held on the library's internal free lists; open objects are not affected.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5garbage_collect();
        /// <summary>
        /// Each argument caps one free list in bytes; the limits apply per list type (regular,
        /// array, block), global and per-list.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5set_free_list_limits(int reg_global_lim, int reg_list_lim, int arr_global_lim, int arr_list_lim, int blk_global_lim, int blk_list_lim);

        /* self checking */
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5get_libversion(ref uint majnum, ref uint minnum, ref uint relnum);
        /// <summary>
        /// Returns a negative herr_t when the numbers passed differ from the loaded native library,
        /// so a mismatch between these bindings and the loaded native library can be caught at
        /// startup.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5check_version(uint majnum, uint minnum, uint relnum);

        #region H5O
        /* Information struct for object (for H5Oget_info/H5Oget_info_by_name/H5Oget_info_by_idx) */
        public struct ih_info_t // readonly
        {
            /// <summary>
            /// Both fields are hsize_t (UInt64) so the struct layout matches the native one;
            /// changing a field type would shift every later field.
            /// </summary>
            public hsize_t index_size;              /* btree and/or list */
            public hsize_t heap_size;
        }

        /* Native order for iteration
         *
         * WARNING:  Don't change the specific values of this enum, as they are
         *      checked within the library by comparing the iteration orders
         *      passed in from user code against the "native" value.
         */
        public enum iter_order_t // readonly
        {
            /// <summary>
            /// Starts at -1 so the following members take the native values 0, 1, 2; inserting a
            /// member here would renumber them and the library would reject the order.
            /// </summary>
            H5_ITER_UNKNOWN = -1,   /* Unknown order                    */
            H5_ITER_INC,            /* Increasing order                 */
            H5_ITER_DEC,            /* Decreasing order                 */
            H5_ITER_NATIVE,         /* No particular order, whatever is fastest */
            /// <summary>
            /// Count of valid orders, not itself a valid order to pass.
            /// </summary>
            H5_ITER_N               /* Number of iteration orders       */
        }

        /* Application visible indexes
         *
         * WARNING:  Don't change the specific values of this enum, as they are
         *      checked within the library by comparing the iteration indexs
         *      passed in from user code against the "native" value.
         */
        public enum index_t // readonly
        {
            /// <summary>
            /// As with iter_order_t, -1 keeps the real indexes at 0 and 1 as the library expects.
            /// </summary>
            H5_INDEX_UNKNOWN = -1,  /* Unknown index type           */
            H5_INDEX_NAME,          /* Index on names           */
            /* Note that shared messages do not have a name index at the moment. */
            H5_INDEX_CRT_ORDER,     /* Index on creation order      */
            /// <summary>
            /// Count of index kinds, not itself a valid index to pass.
            /// </summary>
            H5_INDEX_N              /* Number of margin info index types    */
        }

        /* Iteration callback values
         *
         * WARNING: Don't change the specific values of this enum, as they are
         *      checked within the library by comparing the iteration
         *      values passed in from user code IF H5_NO_DEPRECATED_SYMBOLS
         *      is not defined. Otherwise the HDF5 library will call the
         *      user-defined function without doing the value-check.
         */
        public enum H5IterationResult
        {
            /* Exit on failure                  */
            HALT_WITH_FAILURE = -1, /* Halt iteration and return failure    */

            /* Iterate through all objects              */
            SUCCESS = 0,         /* Continue iteration   */

            /* Exit without failing             */
            SHORT_CIRCUIT_SUCCESS = 1, /* Halt iteration and return success    */
        }
        #endregion
    }
    #endregion

    #region Bindings

    #region H5S
    /// <summary>
    /// Dataspace bindings. hid_t is Int32 here, so identifiers returned by these calls must fit the
    /// 32-bit handle width of the native library being loaded.
    /// </summary>
    public sealed unsafe class H5S
    {

        /// <summary>
        /// Zero passed in place of a dataspace id stands for the whole extent of the dataset.
        /// </summary>
        public const int ALL = 0;
        /// <summary>
        /// Passed as a maxdims entry to allow that dimension to grow without limit; it is the
        /// all-ones 64-bit value.
        /// </summary>
        public const UInt64 UNLIMITED = UInt64.MaxValue;
        /// <summary>
        /// Arrays handed to the dims, start, stride, count and block pointers never need more than
        /// this many entries.
        /// </summary>
        public const int MAX_RANK = 32;


        /* create */
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SecuritySafeCritical(), SuppressUnmanagedCodeSecurity()]
        public static extern hid_t H5Screate(class_t type);
        /// <summary>
        /// dims and maxdims each point to rank values. A null maxdims makes the maximum equal to
        /// dims; rank must be in 0..MAX_RANK.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hid_t H5Screate_simple(int rank, hsize_t* dims, hsize_t* maxdims); // dims, MAXDIMS == NULL all
        /// <summary>
        /// Replaces the extent and resets the current selection to all; same pointer rules as
        /// H5Screate_simple.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sset_extent_simple(hid_t space_id, int rank, hsize_t* dims, hsize_t* max); // dims, MAXDIMS == NULL all
        /// <summary>
        /// Returns a new id that must be closed separately with H5Sclose.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hid_t H5Scopy(hid_t space_id);
        /// <summary>
        /// Every id returned by H5Screate, H5Screate_simple, H5Scopy or H5Sdecode has to be closed
        /// here, or the native object leaks.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sclose(hid_t space_id);

        /* encoding and decoding */
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sencode(hid_t obj_id, IntPtr buf, size_t[] nalloc);
        /// <summary>
        /// buf must point to bytes written by H5Sencode; the returned id needs H5Sclose.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hid_t H5Sdecode(IntPtr buf);


        /* Operations on dataspaces */
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hssize_t H5Sget_simple_extent_npoints(hid_t space_id);
        /// <summary>
        /// Returns a negative value on failure, so check it before sizing an array from it.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern int H5Sget_simple_extent_ndims(hid_t space_id);
        /// <summary>
        /// dims and maxdims each need room for H5Sget_simple_extent_ndims values; either may be
        /// null when not wanted.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern int H5Sget_simple_extent_dims(hid_t space_id, hsize_t* dims, hsize_t_ptr* maxdims);
        /// <summary>
        /// Positive means simple, zero means not, negative means error, so the value is not a plain
        /// success code.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sis_simple(hid_t space_id);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hssize_t H5Sget_select_npoints(hid_t spaceid);
        /// <summary>
        /// start, count, and stride and block if given, each hold rank values; null stride or block
        /// means 1 in every dimension. Example: start 2, stride 3, count 4, block 1 selects indices
        /// 2, 5, 8, 11.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sselect_hyperslab(hid_t space_id, seloper_t op, hsize_t* start, hsize_t* _stride, hsize_t* count, hsize_t* _block);
        /// <summary>
        /// Unlike H5Sselect_hyperslab this leaves space_id unchanged and returns a new dataspace id
        /// that must be closed.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Scombine_hyperslab(hid_t space_id, seloper_t op, hsize_t* start, hsize_t* _stride, hsize_t* count, hsize_t* _block);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sselect_select(hid_t space1_id, seloper_t op, hid_t space2_id);
        /// <summary>
        /// Returns a new dataspace id; neither input is modified.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Scombine_select(hid_t space1_id, seloper_t op, hid_t space2_id);
        /// <summary>
        /// coord is num_elem by rank values, row after row. With rank 2 and num_elem 3 it holds 6
        /// values.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sselect_elements(hid_t space_id, seloper_t op, size_t num_elem, hsize_t* coord);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern class_t H5Sget_simple_extent_type(hid_t space_id);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sset_extent_none(hid_t space_id);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sextent_copy(hid_t dst_id, hid_t src_id);
        /// <summary>
        /// Positive means equal, zero means different, negative means error.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sextent_equal(hid_t sid1, hid_t sid2);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sselect_all(hid_t spaceid);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sselect_none(hid_t spaceid);
        /// <summary>
        /// offset holds one signed value per dimension and shifts the selection without changing
        /// the extent.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Soffset_simple(hid_t space_id, long[] offset);
        /// <summary>
        /// Positive only when the selection, with its offset, lies inside the extent.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sselect_valid(hid_t spaceid);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hssize_t H5Sget_select_hyper_nblocks(hid_t spaceid);
        /// <summary>
        /// Valid only when the selection type is H5S_SEL_POINTS.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern hssize_t H5Sget_select_elem_npoints(hid_t spaceid);
        /// <summary>
        /// buf receives numblocks times 2 times rank values: a start and an opposite corner per
        /// block. Two blocks in rank 3 need 12 entries.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sget_select_hyper_blocklist(hid_t spaceid, hsize_t startblock, hsize_t numblocks, hsize_t* buf);
        /// <summary>
        /// buf receives numpoints times rank values.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sget_select_elem_pointlist(hid_t spaceid, hsize_t startpoint, hsize_t numpoints, hsize_t* buf);
        /// <summary>
        /// start and end each need rank values; end is inclusive.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern herr_t H5Sget_select_bounds(hid_t spaceid, hsize_t* start, hsize_t* end);
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity(), SecuritySafeCritical()]
        public static extern sel_type H5Sget_select_type(hid_t spaceid);

        /* Dataspace class */
        public enum class_t
        {
            /// <summary>
            /// Returned on failure; the valid classes start at 0.
            /// </summary>
            H5S_NO_CLASS = -1,  /*error         */
            H5S_SCALAR = 0,     /*scalar variable   */
            H5S_SIMPLE = 1,     /*simple data space */
            H5S_NULL = 2        /*null data space   */
        }

        /// <summary>
        /// Mirrors the native selection kinds; the values must stay fixed to match the library.
        /// </summary>
        public enum sel_type
        {
            H5S_SEL_ERROR = -1,     /* Error                          */
            H5S_SEL_NONE = 0,       /* Nothing selected               */
            H5S_SEL_POINTS = 1,     /* Sequence of points selected    */
            H5S_SEL_HYPERSLABS = 2, /* "New-style" hyperslab selection    */
            H5S_SEL_ALL = 3,        /* Entire extent selected     */
            /// <summary>
            /// Count of kinds, not a real selection type.
            /// </summary>
            H5S_SEL_N               /*THIS MUST BE LAST         */
        }

        /* How selections are combined when applied to other selections */
        public enum seloper_t
        {
            /// <summary>
            /// -1 keeps SET at 0 and the later members at their native values; the order of this
            /// enum must not change.
            /// </summary>
            H5S_SELECT_NOOP = -1,/* error                  */
            H5S_SELECT_SET = 0,  /* Select "set" operation     */
            H5S_SELECT_OR,       /* Binary "or" operation for hyperslabs
                         *   (add new selection to existing selection)
                         * Original region:  AAAAAAAAAA
                         * New region:         BBBBBBBBBB
                         * A or B:           CCCCCCCCCCCC
                         */
            H5S_SELECT_AND,      /* Binary "and" operation for hyperslabs
                         *  (only leave overlapped regions in selection)
                         * Original region:  AAAAAAAAAA
                         * New region:         BBBBBBBBBB
                         * A and B:               CCCC
                         */
            H5S_SELECT_XOR,      /* Binary "xor" operation for hyperslabs
                         *   (only leave non-overlapped regions in selection)
                         * Original region:  AAAAAAAAAA
                         * New region:         BBBBBBBBBB
                         * A xor B:          CCCCCC  CCCCCC
                         */
            H5S_SELECT_NOTB,     /* Binary "not" operation for hyperslabs
                         *   (only leave non-overlapped regions in original selection)
                         * Original region:  AAAAAAAAAA
                         * New region:         BBBBBBBBBB
                         * A not B:          CCCCCC
                         */
            H5S_SELECT_NOTA,     /* Binary "not" operation for hyperslabs
                         *   (only leave non-overlapped regions in new selection)
                         * Original region:  AAAAAAAAAA
                         * New region:         BBBBBBBBBB
                         * A not B:                BBBB
                         */
            H5S_SELECT_APPEND,   /* Append elements to end of point selection */
            /// <summary>
            /// APPEND and PREPEND apply only to point selections, not hyperslabs.
            /// </summary>
            H5S_SELECT_PREPEND,  /* Prepend elements to beginning of point selection */
            /// <summary>
            /// Upper bound marker; passing it is rejected by the library.
            /// </summary>
            H5S_SELECT_INVALID,  /* Invalid upper bound on selection operations */
        }
    }
    #endregion

    #endregion
}
