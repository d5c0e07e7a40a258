using System;
using System.Linq;
using System.Security;
using System.Runtime.InteropServices;
using ILNumerics.IO.HDF5.Exceptions;

namespace ILNumerics.IO.HDF5.Layer_I
{
    /// <summary>
    /// The following defintions are link creation, inspection and query routines.
    /// See also: HDF5 Reference Manual - 1.8.10 Function Summaries Link Interface (H5L)*
    /// <see cref="http://www.hdfgroup.org/HDF5/doc/RM/RM_H5L.html"/>
    /// </summary>
    public sealed class H5L
    {
        /// <summary>
        /// The following definitions specify the properties of link classes registered with the library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct class_t
        {
            /// <summary>
            /// The field order and types must match the native link class structure exactly,
            /// because an instance is passed by ref to H5Lregister with sequential layout.
            /// Reordering any field misaligns every callback pointer after it.
            /// </summary>
            int version;                /* Version number of this structure */
            /// <summary>
            /// Ids below 64 are reserved for the library, so a user-defined class should use an id
            /// of at least H5L_TYPE_UD_MIN.
            /// </summary>
            type_t id;          /* Link type ID.  Values less than 64 are reserved for the HDF5 library's internal use. */
            string comment;             /* Comment for debugging               */
            /// <summary>
            /// Delegates stored in this struct are marshalled as native function pointers. The
            /// delegate instances must stay reachable for as long as the class stays registered, or
            /// the garbage collector may reclaim them while native code still holds the pointers.
            /// </summary>
            create_func_t create_func; /* Creation callback                      */ 
            move_func_t move_func;             /* Move callback                        */
            copy_func_t copy_func;             /* Copy callback                        */
            traverse_func_t trav_func;          /* The callback function for traversing the link */
            delete_func_t del_func;             /* Callback for when the link is deleted */
            query_func_t query_func;        /* Callback for querying the link */
        }

        #region creation callbacks
        /// <summary>
        /// This is the callback used to create a new instance of the link type.
        /// Return< 0 on error
        /// Return== 0 on success
        /// </summary>
        /// <param name="link_name"> [IN]: Link name being created.</param>
        /// <param name="loc_group">[IN]: Parent group for this link.</param>
        /// <param name="lnkdata">[IN]: Buffer for link data.</param>
        /// <param name="lnkdata_size">[IN]: Size of link data.</param>
        /// <param name="lcpl_id">[IN]: Link creation properties.property list ID</param>
        /// <returns>A Zero return value returns success</returns>
        public delegate int create_func_t(string link_name, int loc_group, nint lnkdata, ulong lnkdata_size, int lcpl_id);
        #endregion
        #region move callbacks
        /// <summary>
        /// This is the callback used to move one link between locations.
        /// Return] < 0 on error
        /// Return] == 0 on success
        /// </summary>
        /// <param name="new_name">[IN]: Name of link being moved.</param>
        /// <param name="new_loc">[IN]: location ID this link is being moved to.</param>
        /// <param name="lnkdata">[IN]: Buffer for link user data. Can be NULL.</param>
        /// <param name="lnkdata_size">[IN]: Size of link specific data.</param>
        /// <returns>0 on success</returns>
        public delegate int move_func_t(string new_name, int new_loc, nint lnkdata, ulong lnkdata_size);
        #endregion move callbacks
        #region copy callbacks
        /// <summary>
        /// This is the callback used to copy one link between locations.
        /// Return&lt; 0 on error
        /// Return==0 on success
        /// </summary>
        /// <param name="new_name">[IN]: Name of link being coppied.</param>
        /// <param name="new_loc">[IN]: Location ID this link is being coppied.</param>
        /// <param name="lnkdata">[IN]: Buffer for link specific data.</param>
        /// <param name="lnkdata_size">[IN]: Size of link specific data.</param>
        /// <returns></returns>
        public delegate int copy_func_t(string new_name, int new_loc, nint lnkdata, ulong lnkdata_size);
        #endregion copy callbacks
        #region traveral callbacks
        /// <summary>
        /// This is the callback used to traverse a link to an object.
        /// Returns the open object ID< 0 on error.
        /// Returns an open object ID on success.
        /// </summary>
        /// <param name="link_name">name of the link to traverse.(IN)</param>
        /// <param name="cur_group">The location id the link is attached to. (First element of a the part to traverse).(IN)</param>
        /// <param name="lnkdata">Buffer for link specific data.(IN)</param>
        /// <param name="lnkdata_size">Size of link specific data.(IN)</param>
        /// <param name="lapl_id">LAPL for traversal.(IN)</param>
        /// <returns>
        /// &gt;0(an open object id), for Layer I (H5L), successfull execution.
        /// &lt;=0 Failure, not for Layer II
        /// </returns>
        public delegate int traverse_func_t(string link_name, int cur_group, nint lnkdata, ulong lnkdata_size, int lapl_id);
        #endregion traveral callbacks
        #region delete callbacks
        /// <summary>
        /// This is the callback used to delete a link from a location.
        /// Returns int less than 0 on error
        /// Returns 0 on success
        /// </summary>
        /// <param name="link_name">[IN]: name of the link being deleted.</param>
        /// <param name="file">[IN]: location link is being deleted from.</param>
        /// <param name="lnkdata">[IN]: buffer for link user data.</param>
        /// <param name="lnkdata_size">[IN]: size of link user data.</param>
        /// <returns></returns>
        public delegate int delete_func_t(string link_name, int @file, nint lnkdata, ulong lnkdata_size);
        #endregion delete callbacks
        #region query callbacks
        /// <summary>
        /// This is the callback used to get the size of the link value.
        /// The return value or value pointed to by retval: size of link value in bytes, negative on error
        /// </summary>
        /// <param name="link_name">[IN]: Name of link being queried.</param>
        /// <param name="lnkdata">[IN]: Buffer for link user data. Can be NULL.</param>
        /// <param name="lnkdata_size">[IN]: Size of link specific data.</param>
        /// <param name="buf">: Buffer for link value. Can be NULL.</param>
        /// <param name="buf_size">[IN]: Size of link value buffer. If zero, buf can be NULL.</param>
        /// <returns>
        /// A Negative integer indicates an error.
        /// A Postive value is this link's value's size in bytes.
        ///</returns>
        public delegate long query_func_t(string link_name, nint lnkdata, ulong lnkdata_size, nint buf, ulong buf_size);
        #endregion query callbacks

        /// <summary>
        /// Callback used when traversing an external link.
        /// </summary>
        /// <param name="parent_file_name">IN: Name of the file containing the external link.</param>
        /// <param name="parent_group_name">IN: Name of the group containing the external link.</param>
        /// <param name="child_file_name">IN: Name of the target file of the external link.</param>
        /// <param name="child_object_name">IN: Name of the target object of the external link.</param>
        /// <param name="acc_flags">IN/OUT: File access flags used to open the target file.</param>
        /// <param name="fapl_id">IN: File access property list used to open the target file.</param>
        /// <param name="op_data">IN: User data passed to the callback.</param>
        /// <returns>A negative value indicates an error.</returns>
        public delegate int elink_traverse_t(string parent_file_name, string parent_group_name, string child_file_name, string child_object_name, ref uint acc_flags, int fapl_id, nint op_data);

        /// <summary>
        /// Information struct for link
        /// The union value in this struct has different meanings according to the link type. 
        /// For link type H5L_TYPE_HARD, the address is the location of the object the link is pointing to. 
        /// For link type H5L_TYPE_SOFT, the address is the length of the link value. 
        /// The actual link value can be retrieved with H5Lget_val. 
        /// For link type H5L_TYPE_EXTERNAL, the address field is the length of the concatenated 
        /// external link value. The external link value is the concatenation of the filename, 
        /// a NULL byte(\0), the path to an object in the file and a final NULL byte(\0). 
        /// This value can be retrieved with H5Lget_val.
        /// For user-defined link types, the address field is undefined. 
        /// If the user defined a query function for the link then it may make sense to use the 
        /// val_size return to H5Lget_info/H5Lget_info_by_idx and use that value to allocate 
        /// a buffer to retrieve into with H5Lget_val.
        /// </summary>
        public struct info_t
        {
            /// <summary>
            /// Link type.
            /// </summary>
            public type_t type;
            /// <summary>
            /// Indicate if creation order is valid 
            /// </summary>
            public uint corder_valid;
            /// <summary>
            /// Creation order.
            ///Upper limit on the number of links stored. Attributes on objects created with HDF5 1.8.x or newer releases 
            /// have this information (and may be accessed using H5Aiterate2). Objects created with earlier releases do not have 
            /// any link creation order information, and H5G_CRT_ORDER_TRACKED is never returned for the corder_valid field.
            /// </summary>
            public long corder;
            /// <summary>
            /// Character set of link name.
            /// </summary>
            public H5T.cset_t cset;
            /// <summary>
            /// This field is a union, so each instance must be labeled with the usage.
            /// token: Token of the unknown UDLT link type, for use by H5Lget_info. May be undefined.
            /// val_size: This is the length of the link value for user-defined link types. 
            /// For built-in types, the type and argument together specify the size of the link value, and 
            /// this field is unused. The value of this field for user-defined links depends on the class 
            /// callback query function (see description above). This field will be 0 if UDLT link type does not define a query function.
            /// </summary>
            public ulong address;           
        }

        /// <summary>
        /// This enum defines constants for known link types.
        /// </summary>
        public enum type_t
        {
            /// <summary>
            /// Invalid link type id
            /// </summary>
            H5L_TYPE_ERROR = -1,
            /// <summary>
            /// Hard link id
            /// </summary>
            H5L_TYPE_HARD = 0,
            /// <summary>
            /// Soft link id
            /// </summary>
            H5L_TYPE_SOFT = 1,
            /// <summary>
            /// External link id
            /// </summary>
            H5L_TYPE_EXTERNAL = 64,
            /// <summary>
            /// Max valid link type
            /// </summary>
            H5L_TYPE_MAX = 255
        }
        /// <summary>
        /// Maximum value for link types
        /// </summary>
        public const type_t H5L_TYPE_BUILTIN_MAX = type_t.H5L_TYPE_SOFT;
        /// <summary>
        /// Link class ID numbers reserved for user-defined link types
        /// </summary>
        public const type_t H5L_TYPE_UD_MIN = type_t.H5L_TYPE_EXTERNAL;

        /// <summary>
        /// Iteration callback function
        /// Callback function when using link iterator.
        /// Returns the return value of the last operator if it was non-zero (which will also terminate the iteration), 
        /// or None if the iteration completed.
        ///</summary>
        /// <param name="group">IN: Group ID where the member link resides.  The link (name) specified in <paramref name="name"/> 
        ///   is a member of this group.
        ///</param>
        /// <param name="name">IN: The name of the link (relative to <paramref name="group"/>).
        ///</param>
        /// <param name="info">IN: Link information (C-struct H5L_info_t as ILNumerics.IO.HDF5.Layer_I.H5L.info_t).
        ///</param>
        /// <param name="op_data">IN: Callback function info.&nbsp; Optional value that allows callback functions 
        ///    access to information that has been saved, between individual iterations.
        ///    If this is not desired, just pass another null value.
        ///</param>
        /// <returns></returns>
        public delegate int iterate_t(int group, string name, ref info_t info, nint op_data);

        #region H5L Links
        /// <summary>
        /// Renames an object within an HDF5 file.
        /// </summary>
        /// <param name="src_loc">
        /// IN: Source file or group identifier. Use int.MinValue for flat file.</param>
        /// <param name="src_name">IN: Original object name.</param>
        /// <param name="dst_loc">
        /// IN: The location identifier specifying the destination. Use int.MinValue for flat file.</param>
        /// <param name="dst_name">IN: Destination object name.</param>
        /// <param name="lcpl_id">IN: Link creation property list identifier.</param>
        /// <param name="lapl_id">
        /// [IN]: Link access property list identifier, reserved for future use. Use int.Minvalue </param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lmove(int src_loc, string src_name, 
            int dst_loc, string dst_name,
            int lcpl_id, int lapl_id);

        /// <summary>
        /// Creates an identical copy of a group, dataset or named datatype. 
        /// Source and destination can be in the same or different files.
        /// </summary>
        /// <param name="src_loc">
        /// IN: Source file or group identifier. Use int.MinValue for flat file.</param>
        /// <param name="src_name">IN: Original object name.</param>
        /// <param name="dst_loc">IN: 
        /// The location identifier specifying the destination, 
        /// either file or group identifier. Use int.MinValue for flat file.</param>
        /// <param name="dst_name">IN: Destination object name.</param>
        /// <param name="lcpl_id">IN: Property list identifier when creating new links.
        /// Either None, or H5P_DEFAULT.</param>
        /// <param name="lapl_id">
        /// [IN]: Link access property list identifier, reserved for future use. Use int.Minvalue </param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lcopy(int src_loc, string src_name, 
            int dst_loc, string dst_name,
            int lcpl_id, int lapl_id);

        /// <summary>
        /// Creates a hard link. Hard links point directly to the instance in memory.
        /// Deleting hard links having no references left will remove the linked data/group/datatype. 
        /// </summary>
        /// <param name="cur_loc">
        /// IN: Source file or group identifier. Use int.MinValue for flat file.</param>
        /// <param name="cur_name">IN: Original object name.</param>
        /// <param name="dst_loc">
        /// IN: The location identifier specifying the destination, file or group identifier.
        /// Use int.MinValue for flat file.</param>
        /// <param name="dst_name">IN: Destination (target object) name.</param>
        /// <param name="lcpl_id">IN: Link creation property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <param name="lapl_id">IN: 
        /// Link access property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lcreate_hard(
            int cur_loc, string cur_name,
            int dst_loc, string dst_name,
            int lcpl_id, int lapl_id);

        /// <summary>
        /// Creates a soft link dynamically resolvable upon usage. 
        /// If the target (value) object does not exist, the link is still established. 
        /// This is different to a hard link, where an error is returned
        /// if the target object is not present.
        /// </summary>
        /// <param name="link_target">IN: 
        /// name of the linked to target object. Avoid overlong names.
        /// This name can as well be an arbitrary name (not necessarily a present object name).</param>
        /// <param name="link_loc_id">IN: 
        /// Target root for searching after dereferencing object. int.MinValue for flat file.</param>
        /// <param name="link_name">IN: Name of the new link and reference. 
        /// This can be a path and resolve decendants group.</param>
        /// <param name="lcpl_id">IN: Link creation property list identifier,
        /// either None, or H5P_DEFAULT.</param>
        /// <param name="lapl_id">IN: 
        /// Link access property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lcreate_soft(string link_target, 
            int link_loc_id, string link_name,
            int lcpl_id, int lapl_id);

        /// <summary>
        /// Removes a link from a group.
        /// </summary>
        /// <param name="loc_id">IN: The object or group from which the link is removed, 
        /// either a file or group identifier. int.MinValue for flat file.</param>
        /// <param name="name">IN: The name of the link to be removed.</param>
        /// <param name="lapl_id">
        /// IN: Link access property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Ldelete(int loc_id, string name, int lapl_id);

        /// <summary>
        /// Removes the nth link from a group according to the specified order and index.
        /// </summary>
        /// <param name="loc_id">IN: 
        /// The file or group identifier for the target object. int.MinValue for flat file.</param>
        /// <param name="group_name">
        /// IN: The path to a group. If <paramref name="loc_id"/>  specifies the object to be deleted, 
        /// then set this parameter to "." or to the same string used for <paramref name="loc_id"/>.</param>
        /// <param name="idx_type">IN: The index by which links are ordered.</param>
        /// <param name="order">IN: Specification of the order in which links are accessed.</param>
        /// <param name="n">IN: The zero-based index according to the order specifies which link to delete.</param>
        /// <param name="lapl_id">IN: 
        /// Link access property list identifier, reserved for future use. Use int.Minvalue</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Ldelete_by_idx(int loc_id, string group_name, H5.index_t idx_type, H5.iter_order_t order,
            ulong n, int lapl_id);

        /// <summary>
        /// Returns the value of a link that is a symbolic link. Valid for link types softlink and external link.
        /// For external links, the value consists of a single null-terminated string containing the name of the 
        /// file where the object is located, followed by another null-terminated string containing the absolute 
        /// path to the object within that file.
        /// </summary>
        /// <param name="loc_id">IN: 
        /// File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="name">IN: The name of the link.</param>
        /// <param name="buf">
        /// OUT: Buffer in which link value is returned. Minimally sized try first: Use getSoftlinkValue().</param>
        /// <param name="size">IN: Size in bytes of buffer. Until now it will be of limited size to IntMax32.
        /// Use the struct ILNumerics.IO.HDF5.Layer_I.H5L.info_t to determan the link value size. Use H5Lget_info().</param>
        /// <param name="lapl_id">IN: 
        /// Link access property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public unsafe static extern int H5Lget_val(int loc_id, string name, nint buf, ulong size,
            int lapl_id);

        /// <summary>
        /// Like H5Lget_val, but with additional options for how the link is accessed.
        /// </summary>
        /// <param name="loc_id">IN: 
        /// File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="group_name">
        /// IN: Name of the group hosting the link.</param>
        /// <param name="idx_type">IN: The index by which links are ordered.</param>
        /// <param name="order">IN: The order within <paramref name="idx_type"/>.</param>
        /// <param name="n">IN: The position entry in <paramref name="idx_type"/> index.</param>
        /// <param name="buf">OUT: 
        /// Buffer in which the link value is returned.</param>
        /// <param name="size">IN: Size in bytes of buffer. Until now it will be of limited size to IntMax32.
        /// Use the struct ILNumerics.IO.HDF5.Layer_I.H5L.info_t to determan the link value size. Use H5Lget_info().</param>
        /// <param name="lapl_id">IN: 
        /// Link access property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public unsafe static extern int H5Lget_val_by_idx(int loc_id, string group_name, H5.index_t idx_type, H5.iter_order_t order,
            ulong n, nint buf, ulong size, int lapl_id);

        /// <summary>
        /// Determines whether a link with the specified name exists in a group.
        /// </summary>
        /// <param name="loc_id">IN: File or group identifier specfying the target location.</param>
        /// <param name="name">IN: The name of the link to check.</param>
        /// <param name="lapl_id">IN: Link access property list identifier.</param>
        /// <returns>Positive if the link exists, zero if not, negative on error.</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lexists(int loc_id, string name, int lapl_id);

        /// <summary>
        /// Returns information about a link.
        /// </summary>
        /// <param name="loc_id">IN: File or group identifier specfying the target location.</param>
        /// <param name="name">IN: The name of the link.</param>
        /// <param name="linfo">OUT: Information about the link.</param>
        /// <param name="lapl_id">IN: Link access property list identifier.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lget_info(int loc_id, string name, ref info_t linfo, int lapl_id);

        /// <summary>
        /// Returns information about a link, identified by its position in an index.
        /// </summary>
        /// <param name="loc_id">IN: File or group identifier specfying the target location.</param>
        /// <param name="group_name">IN: Name of the group hosting the link.</param>
        /// <param name="idx_type">IN: The index by which links are ordered.</param>
        /// <param name="order">IN: The order within <paramref name="idx_type"/>.</param>
        /// <param name="n">IN: The position of the link within the index.</param>
        /// <param name="linfo">OUT: Information about the link.</param>
        /// <param name="lapl_id">IN: Link access property list identifier.</param>
        /// <returns>herr_t</returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lget_info_by_idx(int loc_id, string group_name, H5.index_t idx_type, H5.iter_order_t order,
            ulong n, ref info_t linfo, int lapl_id);

        /// <summary>
        /// Returns the nameByIndex string of the nth link in a group, 
        /// according to the order within a specified field or index.
        /// </summary>
        /// <param name="loc_id">IN: 
        /// File or group identifier specfying the target location. Can be int.MinValue for flat file.</param>
        /// <param name="group_name">IN: 
        /// The group that hosts the links to investigate.</param>
        /// <param name="idx_type">IN: The index by which links are ordered.</param>
        /// <param name="order">IN: The order within <paramref name="idx_type"/>.</param>
        /// <param name="n">IN: The position entry in <paramref name="idx_type"/> index.</param>
        /// <param name="name">IN: Returned object name string or NULL. Provide NULL, to typically determan the name length.</param>
        /// <param name="size">IN: Size of the object name string in bytes. 
        /// Typically, first call will be with a NULL pointer for <paramref name="name"/>.
        /// The reported needed buffer size can then be used to allocate a buffer for this argument.
        /// </param>
        /// <param name="lapl_id">IN: 
        /// Link access property list identifier, reserved for future use. Use int.Minvalue.</param>
        /// <returns>
        /// Returns the size of name, in bytes, or 
        /// a negative value if an error occurs (the object name cannot be retrieved for whatever reason).
        /// </returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public unsafe static extern long H5Lget_name_by_idx(int loc_id, string group_name, 
            H5.index_t idx_type, H5.iter_order_t order, ulong n, nint name,
            ulong size, int lapl_id);

        /// <summary>
        /// Iterates through links in a group.
        /// </summary>
        /// <param name="grp_id">IN: Specify the file or group being iterated over.</param>
        /// <param name="idx_type">IN: The type of index that H5Literate uses.</param>
        /// <param name="order">IN: The order of the iteration.</param>
        /// <param name="idx">IN: The index of the group member. H5Literate sets idx to the position of the member processed by the operator function.</param>
        /// <param name="op">IN: User-defined function to operate on each object encountered during the iteration.</param>
        /// <param name="op_data">IN: User data to pass to op.</param>
        /// <returns>Returns the return value of the last operator if it was non-zero, or zero if all members were processed.
        /// A negative value is returned if an error occurs. The return value from H5Literate should not be confused with that of op.
        /// </returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Literate(int grp_id, H5.index_t idx_type, H5.iter_order_t order, 
            ref ulong idx, iterate_t op, nint op_data);

        /// <summary>
        /// Iterates through links in a group.
        /// </summary>
        /// <param name="loc_id">IN: FILE/GROUP/DATASET ID of object that has the soft/external link to be iterated.</param>
        /// <param name="group_name">IN: Name of the group hosting the links.</param>
        /// <param name="idx_type">IN: In which order the index will be iterated (BY NAME or BY TIME).</param>
        /// <param name="order">IN: The iteration order relative to the index.</param>
        /// <param name="idx">IN: The offset into index.</param>
        /// <param name="op">IN: iteration operator. int (*H5L_iterate_t))(hid_t group, const char *name, const H5L_info_t *info, void *op_data).</param>
        /// <param name="op_data">IN: Iterator data to pass to the iteration operator.</param>
        /// <param name="lapl_id">IN: Link access property list.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Literate_by_name(int loc_id, string group_name, H5.index_t idx_type, H5.iter_order_t order,
            ref ulong idx, iterate_t op, nint op_data, int lapl_id);

        /// <summary>
        /// Recursively visit all links starting from a specified group.
        /// </summary>
        /// <param name="grp_id">IN: Object ID of group at which to start the recursive iteration.</param>
        /// <param name="idx_type">IN: Index or field which determines the order of iteration. </param>
        /// <param name="order">IN: Order within field or index.</param>
        /// <param name="op">IN: Callback function passed into the iterator.</param>
        /// <param name="op_data">IN: Pointer to any iterator data the user wishes to be passed back to them 
        /// with the callbacks.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lvisit(int grp_id, H5.index_t idx_type, H5.iter_order_t order, iterate_t op, nint op_data);

        /// <summary>
        /// Recursively visit all links starting from a specified group.
        /// </summary>
        /// <param name="loc_id">IN: File or group identifier. Use int.MinValue for flat file.</param>
        /// <param name="group_name">IN: Subgroup relative to <paramref name="loc_id"/> at which to start the recursive iteration.</param>
        /// <param name="idx_type">IN: Index or field which determines the order of iteration.</param>
        /// <param name="order"> IN: Order within field or index.</param>
        /// <param name="op">IN: Callback function passed into the iterator.</param>
        /// <param name="op_data">IN: User pointer to any iterator data the user wishes to be passed back to them 
        /// with the callbacks.</param>
        /// <param name="lapl_id">IN: Link access property list.</param>
        /// <returns></returns>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lvisit_by_name(int loc_id, string group_name, H5.index_t idx_type, H5.iter_order_t order,
            iterate_t op, nint op_data, int lapl_id);

        #endregion H5L Links
        #region H5L Links UD
        /// <summary>
        /// The udata and udata_size arguments give the raw bytes stored with a user-defined link.
        /// The same bytes are later handed to the class callbacks as lnkdata and lnkdata_size.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lcreate_ud(int link_loc_id, string link_name, type_t link_type, nint udata, ulong udata_size, int lcpl_id, int lapl_id);
        /// <summary>
        /// The struct is passed by reference and marshalled, so its layout must match the native
        /// class definition.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lregister(ref class_t cls);
        /// <summary>
        /// Only ids of registered user-defined classes apply here. The built-in hard and soft types
        /// are below H5L_TYPE_UD_MIN.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lunregister(type_t id);
        /// <summary>
        /// The result follows the library's convention: positive if the class is registered, zero
        /// if not, negative on error.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lis_registered(type_t id);
        /// <summary>
        /// ext_linkval and link_size are expected to be an external link value as read with
        /// H5Lget_val, which is a file name and an object path, each ending in a null byte.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lunpack_elink_val(nint ext_linkval, ulong link_size, out uint flags, 
            out nint filename, out nint obj_path);
        /// <summary>
        /// file_name names the target file and obj_name the path inside it. The new link is created
        /// at link_name relative to link_loc_id.
        /// </summary>
        [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, SecuritySafeCritical]
        public static extern int H5Lcreate_external(string file_name, 
            string obj_name, int link_loc_id, string link_name, int lcpl_id, int lapl_id);
        #endregion H5L Links UD

        /// <summary>
        /// Gets the name of a group member object according to the order within a specified field or index.
        /// </summary>
        /// <param name="fileOrGroupId">The file or group identifier for the target object. int.MinValue for flat file.</param>
        /// <param name="groupName">The name of the linked resource to retrieve. Typically '.'.
        ///   If <paramref name="fileOrGroupId"/> is being used to identify the object,
        ///   then "." can be passed in here.
        /// </param>
        /// <param name="indexType">Index type.</param>
        /// <param name="iterationOrder">Order to iterate through index.</param>
        /// <param name="position">Iteration position of data</param>
        /// <param name="linkAccessPropertyList">Property list for group access.</param>
        /// <returns>The link name associated at a position in the given group.</returns>
        /// <exception cref="ILNumerics.IO.HDF5.Exceptions.H5LgetNameByIndexException">
        /// When retrieval failed, because the object could not be retrieved through the specified path from
        /// the specified container.
        /// </exception>
        [CLSCompliant(false)]
        public static string getNameByIndex(int fileOrGroupId, string groupName, H5.index_t indexType,
            H5.iter_order_t iterationOrder, ulong position, int linkAccessPropertyList)
        {
            // The first call passes a null buffer and size 0 only to learn the name length in
            // bytes, which excludes the terminator. A negative result is an error and is kept in
            // length for the check further down.
            int length = (int)H5L.H5Lget_name_by_idx(fileOrGroupId, groupName, indexType, iterationOrder, 
                position, IntPtr.Zero, 0, linkAccessPropertyList);
            // The name stays empty when the reported length is 0, and in that case no exception is
            // thrown.
            string name = string.Empty;
            if (length > 0)
            {
                unsafe
                {
                    // One extra byte is allocated for the null terminator. For example, a name of
                    // length 5 needs a 6-byte buffer, and size 6 is passed so the library can
                    // terminate the string inside it.
                    byte[] nameBuf = new byte[length + 1];
                    // The buffer is pinned so the native call can write through pName. The string
                    // is read before the fixed block ends because the pointer is invalid after
                    // that.
                    fixed (byte* pName = nameBuf)
                    {
                        // The second call overwrites length with its own status, so a failure on
                        // this call is also caught by the negative check below.
                        length = (int)H5L.H5Lget_name_by_idx(fileOrGroupId, groupName, indexType, iterationOrder,
                            position, (IntPtr) pName, (ulong)(length+1), linkAccessPropertyList);
                        // The name is read as an ANSI string up to the first null byte, so the
                        // extra terminator byte set aside above is what ends the string.
                        name = Marshal.PtrToStringAnsi((IntPtr)pName);
                    }
                }
            }
            // Both the first, size-only call and the second, filling call report failure through a
            // negative length. Either one leads to this throw, and the native status is passed on
            // with the exception.
            if (length < 0)
            {
                // The object id is formatted in hexadecimal, and the raw negative status is
                // included in the message and also passed as the exception's code.
                throw new H5LgetNameByIndexException(
                    string.Format("H5L.getNameByIndex: \n  " + 
                    "Failed to find name for position {0} of object id {1:x} " + 
                    " group {2} with status {3}", 
                    position, fileOrGroupId, groupName, length), length);
            }
            // The returned name is empty, not null, when the library reports a zero-length name.
            return name;
        }

        /// <summary>
        /// Gets the type of a link.
        /// </summary>
        /// <param name="fileOrGroupId">The file or group identifier for the target object. int.MinValue for flat file.</param>
        /// <param name="linkName">The name of the linked resource to retrieve.</param>
        /// <param name="linkAccessPropertyList">Property list for link access.</param>
        /// <returns>The type of the link for <paramref name="linkName"/>.</returns>
        public static H5L.type_t getType(int fileOrGroupId, string linkName, int linkAccessPropertyList)
        {
            // The info struct is filled by the native call through ref. Its fields are only
            // meaningful when that call succeeds.
            H5L.info_t info = new info_t();
            int ret = H5L.H5Lget_info(fileOrGroupId, linkName, ref info, linkAccessPropertyList);
            // A failed lookup is mapped to H5L_TYPE_ERROR rather than thrown, so callers must
            // check for that value.
            if (ret < 0) return H5L.type_t.H5L_TYPE_ERROR;
            // The type may also be a user-defined link class id, which need not be one of the
            // named enum members.
            return info.type;
        }

        /// <summary>
        /// Gets the value of a soft link.
        /// </summary>
        /// <param name="fileOrGroupId">The file or group identifier for the target object. int.MinValue for flat file.</param>
        /// <param name="linkName">The name of the linked resource to retrieve.</param>
        /// <param name="linkAccessPropertyList">Property list for link access.</param>
        /// <returns>The <paramref name="linkName"/> value, throws an exceptionwhen reading failed.</returns>
        /// <exception cref="ILNumerics.IO.HDF5.Exceptions.H5LgetInfoException">
        /// Thrown when anything went wrong, the value could not be retreieved. 
        /// Make sure: valid path and valid link type.
        /// </exception>
        public static unsafe string getSoftlinkValue(int fileOrGroupId, string linkName, int linkAccessPropertyList)
        {
            // The link info is read first because, for a soft link, its address field holds the
            // length of the link value, not a file address. That length sizes the buffer for
            // H5Lget_val.
            var info = new info_t();
            int ret = H5L.H5Lget_info(fileOrGroupId, linkName, ref info, linkAccessPropertyList);
            if (ret >= 0 && info.type == type_t.H5L_TYPE_SOFT)
            {
                // Only soft links whose reported value length is between 1 and int.MaxValue - 1
                // are read. A zero length, or one too large to fit an int buffer with room for the
                // terminator, falls through to the exception below instead of allocating.
                if ((info.address > 0) && (info.address < int.MaxValue))
                {
                    //reserve buffer
                    int bufSize = (int)info.address + 1;
                    // The buffer holds one more byte than the reported length so the value always
                    // ends in a null byte. For example, a reported length of 7 gives an 8-byte
                    // buffer, and PtrToStringAnsi stops at index 7.
                    byte[] valBuf = new byte[bufSize];
                    // The managed array is pinned so the native library can write into it through
                    // a raw pointer. The pointer is only valid inside this block, which is why the
                    // string is built before leaving it.
                    fixed (byte* buf = valBuf)
                    {
                        // The buffer size passed here is the full allocated size including the
                        // terminator byte, so the library may write the whole value plus its null.
                        ret = (int)H5L.H5Lget_val(fileOrGroupId, linkName, (IntPtr)buf, (ulong)bufSize, linkAccessPropertyList);
                        // A negative status skips the return and falls through to the exception,
                        // so the caller gets either the value or a throw, never a partial string.
                        if(ret >= 0)
                            return Marshal.PtrToStringAnsi((IntPtr)buf);
                    }
                }
            }
            // This one exception covers every failure path: the info call failed, the link is not
            // a soft link, the length is out of range, or reading the value failed. ret holds
            // whichever status came last, and it can be a non-negative info status when the type
            // or length check failed.
            throw new H5LgetInfoException(
                "Unable to retrieve the value for '" + linkName + "'."
                + " Make sure, the link name points to a valid softlink!", ret);
        }
    }
}
