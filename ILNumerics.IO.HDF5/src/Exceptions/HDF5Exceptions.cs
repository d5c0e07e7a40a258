using ILNumerics.Exceptions;
namespace ILNumerics.IO.HDF5.Exceptions
{
    /// <summary>
    /// Wrapper for HDF5 Object close (H5Aclose) exceptions
    /// </summary>
    public class H5AcloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AcloseException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Create by name (H5Acreate_by_name) exceptions
    /// </summary>
    public class H5AcreateByNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AcreateByNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Create (H5Acreate) exceptions
    /// </summary>
    public class H5AcreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AcreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Remove param by name (H5Adelete_by_name) exceptions
    /// </summary>
    public class H5AdeleteByNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AdeleteByNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Remove Param (H5Adelete) exceptions
    /// </summary>
    public class H5ADeleteException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5ADeleteException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param get info (H5Aget_info) exceptions
    /// </summary>
    public class H5AgetInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AgetInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param get name by index (H5Aget_name_by_index) exceptions
    /// </summary>
    public class H5AgetNameByIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AgetNameByIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param get name (H5Aget_name) exceptions
    /// </summary>
    public class H5AgetNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AgetNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param get number of attributes (H5Aget_num_attrs) exceptions
    /// </summary>
    public class H5AgetNumberOfAttributesException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AgetNumberOfAttributesException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param get space (H5Aget_space) exceptions
    /// </summary>
    public class H5AgetSpaceException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AgetSpaceException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param get type (H5Aget_type) exceptions
    /// </summary>
    public class H5AgetTypeException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AgetTypeException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param iteration (H5Aiterate) exceptions
    /// </summary>
    public class H5AiterateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AiterateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param open by index (H5Aopen_by_index) exceptions
    /// </summary>
    public class H5AopenByIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AopenByIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param open by name (H5Aopen_by_name) exceptions
    /// </summary>
    public class H5AopenByNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AopenByNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param open (H5Aopen) exceptions
    /// </summary>
    public class H5AopenException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AopenException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param open index (H5Aopen_idx) exceptions
    /// </summary>
    public class H5AopenIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AopenIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param open name (H5Aopen_name) exceptions
    /// </summary>
    public class H5AopenNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AopenNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Param read (H5Aread) exceptions
    /// </summary>
    public class H5AreadException : HDFException
    {
        /// <summary>
        /// Create and fill new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">ErrorCode</param>
        internal H5AreadException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Handling Generic Arrays exceptions
    /// </summary>
    public class H5ArrayException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5ArrayException(string message, int errorCode) : base(message, errorCode) { } 
    }
    /// <summary>
    /// Wrapper for HDF5 Param write (H5Awrite) exceptions
    /// </summary>
    public class H5AwriteException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5AwriteException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset close (H5Dclose) exceptions
    /// </summary>
    public class H5DcloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DcloseException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset create (H5DCreate) Exceptions
    /// </summary>
    public class H5DcreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DcreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset get creation property list (H5Dget_create_plist) exceptions
    /// </summary>
    public class H5DgetCreatePropertyListException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DgetCreatePropertyListException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset get space (H5Dget_space) exceptions
    /// </summary>
    public class H5DgetSpaceException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DgetSpaceException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset get storage size (H5Dget_storage_size) exceptions
    /// </summary>
    public class H5DgetStorageSizeException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DgetStorageSizeException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Classwrapper for HDF5 dataset get type (H5Dget_type) exceptions
    /// </summary>
    public class H5DgetTypeException : HDFException
    {
        /// <summary>
        /// Create and fill a new excetion object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DgetTypeException(string message, int errorCode) : base(message, errorCode) {}
    }

    /// <summary>
    /// Wrapper for HDF5 dataset open (H5Dopen) exceptions
    /// </summary>
    public class H5DopenException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DopenException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset read (H5Dread) exceptions
    /// </summary>
    public class H5DreadException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DreadException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset set extent (H5Dset_extent) exceptions
    /// </summary>
    public class H5DsetExtentException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DsetExtentException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset VLEN data reclaim exceptions
    /// </summary>
    public class H5DvlenReclaimException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DvlenReclaimException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset write (H5Dwrite) exceptions
    /// </summary>
    public class H5DwriteException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5DwriteException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 set auto printing of error messages for err stack (H5Eset_auto) exceptions
    /// </summary>
    public class H5EsetAutoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5EsetAutoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 suppress printing of HDF5 library Errors (H5Eset_auto) exceptions
    /// </summary>
    public class H5EsuppressPrintingException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5EsuppressPrintingException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 file close (H5Fclose) exceptions
    /// </summary>
    public class H5FcloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5FcloseException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 file create (H5Fcreate) exceptions
    /// </summary>
    public class H5FcreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="errorCode">Error code</param>
        internal H5FcreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 file open (H5Fopen) exceptions
    /// </summary>
    public class H5FopenException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5FopenException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group close (H5Gclose) exceptions
    /// </summary>
    public class H5GcloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GcloseException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group create (H5Gcreate) exceptions
    /// </summary>
    public class H5GcreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GcreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group get array (H5Dread) exceptions
    /// </summary>
    public class H5GetArrayException : H5Exception
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorcode">Error code</param>
        public H5GetArrayException(string message, int errorcode = -1) : base(message, errorcode) {}
    }

    /// <summary>
    /// Wrapper for HDF5 group get info by name (H5Gget_info_by_name) exceptions
    /// </summary>
    public class H5GgetInfoByNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GgetInfoByNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group get info (H5Gget_info) exceptions
    /// </summary>
    public class H5GgetInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GgetInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group get number of objects (H5Gget_num_objs) exceptions
    /// </summary>
    public class H5GgetNumObjectsException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GgetNumObjectsException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group get object name by index (H5Gget_objname_by_idx) exceptions
    /// </summary>
    public class H5GgetObjectNameByIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GgetObjectNameByIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group get object info (H5Gget_obj_info) exceptions
    /// </summary>
    public class H5GgetObjInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GgetObjInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group iterate (H5Giterate) exceptions
    /// </summary>
    public class H5GIterateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GIterateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 group open (H5Gopen) exceptions
    /// </summary>
    public class H5GopenException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5GopenException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 link get info by index (H5Lget_info_by_idx) exceptions
    /// </summary>
    public class H5LgetInfoByIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5LgetInfoByIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 link get info (H5Lget_info) exceptions
    /// </summary>
    public class H5LgetInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5LgetInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 link get name ny index (H5Lget_name_by_idx) exceptions
    /// </summary>
    public class H5LgetNameByIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5LgetNameByIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 object get info by index (H5Oget_info_by_idx) exceptions
    /// </summary>
    public class H5OgetInfoByIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5OgetInfoByIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 object get info by name (H5Oget_info_by_name) exceptions
    /// </summary>
    public class H5OgetInfoByNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5OgetInfoByNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 object get info exceptions
    /// </summary>
    public class H5OgetInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5OgetInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Property List close (H5Pclose) exceptions
    /// </summary>
    public class H5PcloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PcloseException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Property List create (H5Pcreate) exceptions
    /// </summary>
    public class H5PcreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PcreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Property List get chunk (H5Pget_chunk) exceptions
    /// </summary>
    public class H5PgetChunkException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PgetChunkException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Property List get layout (H5Pget_layout) exceptions
    /// </summary>
    public class H5PgetLayoutException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PgetLayoutException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Property List set buffer (H5Pset_buffer) exceptions
    /// </summary>
    public class H5PsetBufferException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PsetBufferException(string message, int errorCode) : base(message, errorCode) { }
    }
    /// <summary>
    /// Wrapper for HDF5 Property List set chunk (H5Pset_chunk) exceptions
    /// </summary>
    public class H5PsetChunkException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PsetChunkException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataset creation properties class gzip compression (H5Pset_deflate) exceptions
    /// </summary>
    public class H5PsetDeflateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PsetDeflateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Property List set vlen memory manager (H5Pset_vlen_mem_manager) exceptions
    /// </summary>
    public class H5PsetVlenMemManagerException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5PsetVlenMemManagerException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataspace close (H5Sclose) exceptions
    /// </summary>
    public class H5ScloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5ScloseException(string message, int errorCode) : base(message, errorCode) { }
    }
    /// <summary>
    /// Wrapper for HDF5 dataspace create (H5Screate) exceptions
    /// </summary>
    public class H5ScreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5ScreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataspace create simple (H5Screate_simple) exceptions
    /// </summary>
    public class H5ScreateSimpleException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5ScreateSimpleException(string message, int errorCode) : base(message, errorCode) { }
    }
    /// <summary>
    /// Wrapper for HDF5 dataspace get simple extent dimensions (H5Sget_simple_extent_dims) exceptions
    /// </summary>
    public class H5SgetSimpleExtentDimsException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SgetSimpleExtentDimsException(string message, int errorCode) : base(message, errorCode) { }
    }
    /// <summary>
    /// Wrapper for HDF5 dataspace get simple extent's maximum dimensions (H5Sget_simple_extent_max) exceptions
    /// </summary>
    public class H5SgetSimpleExtentMaxDimsException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SgetSimpleExtentMaxDimsException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataspace get simple extent's dimensionality (H5Sget_simple_extent_ndims) exceptions
    /// </summary>
    public class H5SgetSimpleExtentNDimsException : HDFException
    {
        /// <summary>
        /// Creat and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SgetSimpleExtentNDimsException(string message, int errorCode) : base(message, errorCode) { }
    }
    /// <summary>
    /// Wrapper for HDF5 dataspace get simple extend's number of points (H5Sget_simple_extent_npoints) exceptions
    /// </summary>
    public class H5SgetSimpleExtentNPointsException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SgetSimpleExtentNPointsException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataspace select hyperslab (H5Sselect_hyperslab) exceptions
    /// </summary>
    public class H5SselectHyperslabException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SselectHyperslabException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 dataspace select none (H5Sselect_none) exceptions
    /// </summary>
    public class H5SselectNoneException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SselectNoneException(string message, int errorCode) : base(message, errorCode) { }
    }
    /// <summary>
    /// Wrapper for HDF5 dataspace select strides hyperslab (H5Sselect_hyperslab) exceptions
    /// </summary>
    public class H5SselectStridedHyperslabException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5SselectStridedHyperslabException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 Table Getting Information exceptions
    /// </summary>
    public class H5TBgetFieldInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TBgetFieldInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 table get table info exceptions. It sits next to H5TBgetFieldInfoException,
    /// and callers can tell the two table failures apart by type. The constructor is internal, so
    /// only code in this assembly can raise it. Outside code can catch it, or catch it through
    /// HDFException, but cannot create one. The message and error code go to HDFException
    /// unchanged, with no default error code. That differs from H5GetArrayException, which derives
    /// from H5Exception and defaults its error code to -1.
    /// </summary>
    public class H5TBgetTableInfoException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TBgetTableInfoException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype close (H5Tclose) exceptions
    /// </summary>
    public class H5TcloseException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TcloseException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype commit (H5Tcommit) exceptions
    /// </summary>
    public class H5TcommitException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TcommitException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype copy (H5Tcopy) exceptions
    /// </summary>
    public class H5TcopyException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TcopyException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype create (H5Tcreate) exceptions
    /// </summary>
    public class H5TcreateException : HDFException
    {
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TcreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype enum create (H5Tenum_create) exceptions
    /// </summary>
    public class H5TenumCreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TenumCreateException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype enum insert (H5Tenum_insert) exceptions
    /// </summary>
    public class H5TenumInsertException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TenumInsertException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype enum name of type (H5Tenum_neameof) exceptions
    /// </summary>
    public class H5TenumNameOfException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TenumNameOfException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype enum value of type (H5Tenum_valueof) exceptions
    /// </summary>
    public class H5TenumValueOfException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TenumValueOfException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get class (H5Tget_class) exceptions
    /// </summary>
    public class H5TgetClassException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetClassException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get fields (H5TGet_fields) exceptions
    /// </summary>
    public class H5TgetFieldsException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetFieldsException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get member class (H5Tget_member_class) exceptions
    /// </summary>
    public class H5TgetMemberClassException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetMemberClassException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get member index (H5Tget_member_index) exceptions
    /// </summary>
    public class H5TgetMemberIndexException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetMemberIndexException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get member name (H5Tget_member_name) exceptions
    /// </summary>
    public class H5TgetMemberNameException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetMemberNameException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype field offset exceptions
    /// </summary>
    public class H5TgetMemberOffsetException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetMemberOffsetException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get member type (H5TGet_member_type) exceptions
    /// </summary>
    public class H5TgetMemberTypeException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetMemberTypeException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get member value (H5Tget_member_value) exceptions
    /// </summary>
    public class H5TgetMemberValueException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetMemberValueException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get native type (H5Tget_native_type) exceptions
    /// </summary>
    public class H5TgetNativeTypeException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetNativeTypeException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get nmembers (H5Tget_nmember) exceptions
    /// </summary>
    public class H5TgetNMembersException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetNMembersException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get norm (H5Tget_norm) exceptions. Like its neighbours it derives
    /// from HDFException and has only an internal constructor, so it is raised only from inside
    /// this assembly. A handler that catches HDFException also receives it. The caller must supply
    /// both the message and the error code, and they are stored as given.
    /// </summary>
    public class H5TgetNormException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetNormException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get offset exceptions
    /// </summary>
    public class H5TgetOffsetException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetOffsetException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get Precision (H5TGetPrecision) exceptions
    /// </summary>
    public class H5TgetPrecisionException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetPrecisionException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype get sign (H5Tget_sign) exceptions. The constructor is internal, so
    /// code outside this assembly can catch this type but cannot throw it. It passes the message
    /// and error code straight to HDFException and adds no state of its own. Renaming or rebasing
    /// the class changes which catch blocks receive this failure, since callers may catch it by
    /// this exact type.
    /// </summary>
    public class H5TgetSignException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetSignException(string message, int errorCode) : base(message, errorCode) { }
    }
    

    /// <summary>
    /// Wrapper for HDF5 datatype get size (H5Tget_size) exceptions
    /// </summary>
    public class H5TgetSizeException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TgetSizeException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype insert (H5Tinsert) exceptions
    /// </summary>
    public class H5TinsertException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TinsertException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype "is variable string" (H5Tis_variable_string) exceptions
    /// </summary>
    public class H5TisVariableStringException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TisVariableStringException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype Open Exceptions
    /// </summary>
    public class H5TopenException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TopenException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype set order exceptions
    /// </summary>
    public class H5TsetOrderException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TsetOrderException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype Set Size (H5TSetSize) exceptions
    /// </summary>
    public class H5TsetSizeException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TsetSizeException(string message, int errorCode) : base(message, errorCode) { }
    }

    /// <summary>
    /// Wrapper for HDF5 datatype VLEN create (H5Tvlen_create) exceptions
    /// </summary>
    public class H5TvlenCreateException : HDFException
    {
        /// <summary>
        /// Create and fill a new exception object
        /// </summary>
        /// <param name="message">Error Message</param>
        /// <param name="errorCode">Error code</param>
        internal H5TvlenCreateException(string message, int errorCode) : base(message, errorCode) { }
    } 
}
