using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;
using ILNumerics.IO.HDF5.Exceptions;

namespace ILNumerics.IO.HDF5.Layer_I
{
    /// <summary>
    /// The following are object maintenance routines. 
    /// See also: HDF5 Reference Manual - 1.8.10 Function Summaries Object Interface (H5O)
    /// <see cref="http://www.hdfgroup.org/HDF5/doc/RM/RM_H5O.html"/>
    /// </summary>
    public sealed class H5O
    {
        /// <summary>
        /// Types of callback function return values for iterating through the group members.
        /// </summary>
        public enum mcdt_search_ret_t
        {
            /// <summary>
            /// Error code.
            /// </summary>
            H5O_MCDT_SEARCH_ERROR = -1,
            /// <summary>
            /// Continue search
            /// </summary>
            H5O_MCDT_SEARCH_CONT,
            /// <summary>
            /// Stop iteration, indicating success
            /// </summary>
            H5O_MCDT_SEARCH_STOP
        }

        #region H5O structs and enums
        /// <summary>
        /// Basic object types.
        /// </summary>
        public enum type_t
        {
            /// <summary>
            /// Unknown object type
            /// </summary>
            H5O_TYPE_UNKNOWN = -1,
            /// <summary>
            /// Object is a group
            /// </summary>
            H5O_TYPE_GROUP = 0,
            /// <summary>
            /// Object is a dataset
            /// </summary>
            H5O_TYPE_DATASET = 1,
            /// <summary>
            /// Object is a named data type
            /// </summary>
            H5O_TYPE_NAMED_DATATYPE = 2,
            /// <summary>
            /// Number of different object types
            /// </summary>
            H5O_TYPE_NTYPES = 3
        }

        /// <summary>
        /// Container structure for reporting the number and type of messages in a 
        /// header plus the location of object header chunk a specific message is contained within.
        /// </summary>
        public struct hdr_info_t
        {
            /// <summary>
            /// Version number of header format in file.
            /// </summary>
            public uint version;
            /// <summary>
            /// Number of object header messages.
            /// </summary>
            public uint nmesgs;
            /// <summary>
            /// Number of object header chunks.
            /// </summary>
            public uint nchunks;
            /// <summary>
            /// Object header status flag.
            /// </summary>
            public uint flags;

            /// <summary>
            /// Buffer space sizes.
            /// </summary>
            public space_t space;

            /// <summary>
            /// Type flags for messages which are present or shared.
            /// </summary>
            public mesg_t mesg;
            /// <summary>
            /// The number of header messages attached to an HDF5 object.
            /// Message types.
            /// </summary>
            public struct mesg_t
            {
                /// <summary>
                /// flags to indicate presence of message type in header
                /// </summary>
                ulong present;
                /// <summary>
                /// flags to indicate message type is shared in header
                /// </summary>
                ulong shared;
            }
            /// <summary>
            /// Header space structure, a struct containing header space sizes.
            /// </summary>
            public struct space_t
            {
                /// <summary>
                /// Total space for storing object header in file. Add to this sum space_t.meta and space_t.mesg 
                /// (which are subsets of the first value) to get overall space in the file associated with this header (not including 
                /// the object data elements themselves).
                /// </summary>
                public ulong total;
                /// <summary>
                /// Space within header for storing metadata (i.e.object headers, free-space messages).
                /// </summary>
                public ulong meta;
                /// <summary>
                /// Space within header for storing messages (in other words: object data).
                /// </summary>
                public ulong mesg;
                /// <summary>
                /// Free space within header.
                /// </summary>
                public ulong free;
            }
        }
        #region info
        /// <summary>
        /// Information struct for an object (C-Struct: H5O_info_t).
        /// </summary>
        public struct info_t
        {
            /// <summary>
            /// File number that object is located in.
            /// </summary>
            public uint fileno;
            /// <summary>
            /// Object address in file.
            /// </summary>
            public ulong addr;
            /// <summary>
            /// Basic object type (group, dataset, etc.).
            /// </summary>
            public H5O.type_t type;
            /// <summary>
            /// Reference count of object.
            /// </summary>
            public uint rc;
            /// <summary>
            /// Access time.
            /// </summary>
            public ulong atime;
            /// <summary>
            /// Modification time.
            /// </summary>
            public ulong mtime;
            /// <summary>
            /// Change time.
            /// </summary>
            public ulong ctime;
            /// <summary>
            /// Birth time.
            /// </summary>
            public ulong btime;
            /// <summary>
            /// # of attributes attached to object.
            /// </summary>
            public ulong num_attrs;
            /// <summary>
            /// Object header information struct (ILNumerics.IO.HDF5.Layer_I.H5O.hdr_info_t).
            /// </summary>
            public H5O.hdr_info_t hdr;
            /// <summary>
            /// Metadata information, struct containing in size data of object headers and attributes.
            /// </summary>
            public H5O.meta_size_t meta_size;
        }

        #region iterate_t
        /// <summary>
        /// H5O.iterate_t
        /// Callback function when iterating through the group members.
        /// </summary>
        /// <param name="obj">Group pointer to currently visited object.</param>
        /// <param name="name">Name of currently visited object.</param>
        /// <param name="info">Objects info structure, the fields (address, mtime, and ntype) 
        /// are filled in by callback function.
        /// </param>
        /// <param name="op_data">User data pointer</param>
        /// <returns></returns>
        public delegate int iterate_t(int obj, string name, ref info_t info, nint op_data);
        #endregion iterate_t

        /// <summary>
        /// Meta data size struct.
        /// </summary>
        public struct meta_size_t
        {
            /// <summary>
            /// Data for object.
            /// </summary>
            public H5.ih_info_t obj;
            /// <summary>
            /// Data for attributes.
            /// </summary>
            public H5.ih_info_t attr;
        }
        /// <summary>
        /// Exted info call back delegate.
        /// </summary>
        /// <param name="op_data">The optional data provided when iterating through the structure.</param>
        /// <returns></returns>
        public delegate mcdt_search_ret_t mcdt_search_cb_t(nint op_data); 
        #endregion
        #endregion H5O structs and enums

        /// <summary>
        /// Opens an existing object for access. Also increments the object's (usage 
        /// or link) reference count (number of links in a subtree of the group hierarchy). 
        /// Returns the id of the object. When done, close with H5Oclose.
        /// </summary>
        /// <param name="loc_id">
        /// IN: File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="name">IN: Relative name of the object.</param>
        /// <param name="lapl_id">IN: Object access property list. Use int.MinValue</param>
        /// <returns>
        /// Returns a positive file identifier for the file. Otherwise a negative value is returned
        /// if an error occurs.
        /// </returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oopen(int loc_id, string name, int lapl_id);

        /// <summary>
        /// Open an object in an HDF5 file by its address.
        /// </summary>
        /// <param name="loc_id">IN: File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="addr">IN: Object's address in the file.</param>
        /// <returns>
        /// Returns a valid identifier on success and a negative value otherwise.
        /// </returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oopen_by_addr(int loc_id, ulong addr);

        /// <summary>
        /// Opens the nth object in a group (node in a tree). This function opens an object that is 
        /// attached to the file/groups with location id, using the name of the object and its link index 
        /// according to its position within the link indexing type, in the order of Alphapetical or Creation, 
        /// within an HDF5 group, dataset, named datatype (committed datatype) or file.
        /// </summary>
        /// <param name="loc_id">
        /// IN: The location identifier of file or group containing object to open. Identifier int.MinValue specifies file/flat file space.</param>
        /// <param name="group_name">IN: Name of object to open, relative to location.</param>
        /// <param name="idx_type">IN: Type of index by which objects are ordered.</param>
        /// <param name="order">IN: Indexing order of objects.</param>
        /// <param name="n">IN: index of object to open.</param>
        /// <param name="lapl_id">IN: Object access property list. Use int.MinValue.</param>
        /// <returns>
        /// IN: Returns a valid OhecObjectIdentifier for the open object on success and a negative value on failure.</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oopen_by_idx(int loc_id, string group_name, H5.index_t idx_type, H5.iter_order_t order, 
            ulong n, int lapl_id);
        
        /// <summary>
        /// Determines if an object and its path exists in the HDF5 file.
        /// </summary>
        /// <param name="loc_id">IN: File or group identifier specfying the target location.</param>
        /// <param name="name">IN: Name of the object to check.</param>
        /// <param name="lapl_id">IN: Link access property list.</param>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oexists_by_name(int loc_id, string name, int lapl_id);

        /// <summary>
        /// OBSOLETE: Retrieves the metadata for an object specified by an identifier.
        /// </summary>
        /// <param name="loc_id"></param>
        /// <param name="oinfo"></param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oget_info(int loc_id, ref H5O.info_t oinfo);

        /// <summary>
        /// Retrieves the metadata for an object specified by an identifier.
        /// </summary>
        /// <param name="loc_id"></param>
        /// <param name="name">IN: Name of the group containing the object for which to retrieve metadata.</param>
        /// <param name="oinfo"></param>
        /// <param name="lapl_id"></param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oget_info_by_name(int loc_id, string name, ref H5O.info_t oinfo, int lapl_id);
        /// <summary>
        /// Retrieves the metadata for an object, identifying the object by an index position.
        /// </summary>
        /// <param name="loc_id"></param>
        /// <param name="group_name">The name of the group associated with idx_type and order.</param>
        /// <param name="idx_type"></param>
        /// <param name="order"></param>
        /// <param name="n">
        /// The position (0-based) of the object in the index.
        /// </param>
        /// <param name="oinfo"></param>
        /// <param name="lapl_id"></param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oget_info_by_idx(int loc_id, 
            string group_name, H5.index_t idx_type, H5.iter_order_t order, 
            ulong n, ref H5O.info_t oinfo, int lapl_id);

        /// <summary>
        /// Creates a new hard link to an object in a file.
        /// (Increments the link count in an HDF5 file).  This reference count is contained in the 
        /// link messages of the object header. 
        /// </summary>
        /// <param name="obj_id">IN: Required object identifier.</param>
        /// <param name="new_loc_id">IN: File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="new_name">IN: New name of the object being linked.</param>
        /// <param name="lcpl_id">IN: Link creation property list.</param>
        /// <param name="lapl_id">IN: Access property list used when traversing the path. Use int.MinValue.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Olink(int obj_id, int new_loc_id, string new_name, int lcpl_id, int lapl_id);

        /// <summary>
        /// Increases the reference count for an object.
        /// </summary>
        /// <param name="object_id">IN: Valid identifier for the object to be acted upon.
        /// Unless there is some specific library reason to use ILNumerics.IO.HDF5.Layer_I.H5I.get_file_id.
        /// </param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oincr_refcount(int object_id);

        /// <summary>
        /// Decreases the reference count for an object.
        /// </summary>
        /// <param name="object_id">IN: Valid identifier for the object to be acted upon.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Odecr_refcount(int object_id);
        /// <summary>
        /// Copies an object (group, dataset, or committed datatype) from one location to another. 
        /// The location is specified by location identifier and a name relative to that identifier. 
        /// These parameters are provided for both the source and the destination. 
        /// The locations may correspond to different HDF5 files.
        /// </summary>
        /// <param name="src_loc_id">IN: File or group identifier specfying the source location. Can be int.MinValue for flat file.</param>
        /// <param name="src_name">IN: Name of the object to be copied.</param>
        /// <param name="dst_loc_id">IN: File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="dst_name">IN: Name of the copied object being linked.</param>
        /// <param name="ocpypl_id">IN: Object copy property list.</param>
        /// <param name="lcpl_id">IN: The link creation property list.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Ocopy(
            int src_loc_id, string src_name, int dst_loc_id, string dst_name, int ocpypl_id, int lcpl_id);

        /// <summary>
        /// Sets the comment for a specified object.
        /// </summary>
        /// <param name="obj_id">Specifies object for which comment is to be set.</param>
        /// <param name="comment">The new comment.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oset_comment(int obj_id, string comment);

        /// <summary>
        /// Sets the comment for a specified object. Function H5Oset_comment_by_name sets, 
        /// deletes, or resets the comment for the specified object. 
        /// The object is identified by its name within the specified file or group. 
        /// A buffer with a NULL-terminated string, giving the object header comment, is passed in, and 
        /// the comment is stored in the object header. Passing in NULL comment clears the current message.
        /// </summary>
        /// <param name="loc_id">IN: Location identifier of an HDF5 location (file, group, dataset, or datatype), 
        /// specifying the file in which the object whose comment is to be set exists 
        /// (if name is an absolute name), or specifying an object in relation to which the object is looked up (if name is a
        /// relative name). int.MinValue for flat file.</param>
        /// <param name="name">IN: Relative name of the object whose comment is to be set. 
        /// If name is a relative name, it is interpreted relative to location loc_id.</param>
        /// <param name="comment">IN: Comment to be set for object.</param>
        /// <param name="lapl_id">IN: Access property list. Use int.MinValue.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oset_comment_by_name(int loc_id, string name, string comment, int lapl_id);

        /// <summary>
        /// Retrieves comment for an object.
        /// </summary>
        /// <param name="obj_id">IN: Specifies object for which comment is to be retrieved.</param>
        /// <param name="comment">IN: Buffer into which to return the comment.</param>
        /// <param name="bufsize">IN: Size of buffer.</param>
        /// <returns>
        /// Returns the number of characters in the comment. A zero value indicates that the object has no comment.
        /// Otherwise a negative value is returned if an error occurs.
        /// </returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern long H5Oget_comment(int obj_id,
            StringBuilder comment, ulong bufsize);

        /// <summary>
        /// Reads the comment of an object. 
        /// </summary>
        /// <param name="loc_id">IN: File or group, or object identifier specfying the target location,</param>
        /// <param name="name">IN: Name of the object whose comment is to be set or reset, 
        /// relative to the location specified with location identifier, loc_id </param>
        /// <param name="comment">IN: Returned comment for the obeject.</param>
        /// <param name="bufsize">IN: Size of comment buffer.</param>
        /// <param name="lapl_id">IN: Access property list. Ignored by HDF5 library. Use ineger.MinValue</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern long H5Oget_comment_by_name(int loc_id, string name, 
            StringBuilder comment, ulong bufsize, int lapl_id);

        #region H5O Visit
        /// <summary>
        /// Recursively visits (a closed hierarchy of group members) all objects accessible from a specified object (Node).
        /// </summary>
        /// <param name="obj_id">IN: Identifier of the group or file. Use int.MinValue for flat file.</param>
        /// <param name="idx_type">IN: Type of index by which objects are ordered.</param>
        /// <param name="order">IN: Order of iteration within index.</param>
        /// <param name="op">IN: The callback function to be called for each object.</param>
        /// <param name="op_data">IN: The optional data provided when iterating through the structure.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Ovisit(
            int obj_id,
            H5.index_t idx_type,
            H5.iter_order_t order,
            H5O.iterate_t op,
            nint op_data);

        /// <summary>
        /// Recursively visit all objects starting from a specifiec location, where the location's hierarchy migth
        /// be far larger than avaliable memory.
        /// </summary>
        /// <param name="loc_id">IN: File or group ID, or object identifier of that specifies the location.
        /// Use int.MinValue for flat file.</param>
        /// <param name="obj_name">IN: Name of object, relative to the location, from which iteration begins.</param>
        /// <param name="idx_type">IN: Type of index by which objects are ordered.</param>
        /// <param name="order">IN: Order of iteration within index.</param>
        /// <param name="op">IN: Callback function pointer, delivering the name of the recursively
        /// visited objects. Called for each visited object.</param>
        /// <param name="op_data">IN: User-defined arbitrary operation data pointer.</param>
        /// <param name="lapl_id">IN: Link access property list. Use int.MinValue for default value. Additional linkage information.</param>
        /// <returns>
        /// Returns the return value of the first operator that returns non-zero, 
        /// or zero if all members were processed with no operator returning
        /// non-zero.
        /// Otherwise the iterator returns a negative value if something goes wrong 
        /// with the iteration or if the operator returns
        /// a negative value.
        /// </returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Ovisit_by_name(
            int loc_id, string obj_name, H5.index_t idx_type, 
            H5.iter_order_t order,  iterate_t op,  nint op_data, int lapl_id);
        #endregion H5O Visit

        /// <summary>
        /// Closes the group or dataset specified by a group or dataset identifier. 
        /// Decrements the number of references associated with the file and increments
        /// the reference number of the object's user graph (in case of group ids).
        /// </summary>
        /// <param name="object_id">
        /// IN: Object (group or dataset) identifier. This is the value returned from the open calls to
        /// H5Gopen, H5Gcreate, H5Dcreate or H5Dopen.
        /// </param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Oclose(int object_id);
    }
}
