/*
 * Wraps an HDF5 file as the root group "/" of its own tree, and opens or creates the native file
 * lazily the first time ID is read. The constructor only checks its arguments and stores the file
 * mode, the access mode and the rounded userblock size. OpenCreate later maps the .NET FileMode
 * and FileAccess pair onto HDF5 create or open flags and property lists, and stores the returned
 * handle in m_fid. Dispose, or the finalizer, closes that handle once and marks the object
 * disposed, after which ID throws. Run invokes the given delegate directly on the calling thread.
 */
using System;
using System.IO;

using IOs = ILNumerics.IO.HDF5.Exceptions;
using IOP = ILNumerics.IO.HDF5.Layer_I.H5P;
using IOF = ILNumerics.IO.HDF5.Layer_I.H5F;
using IOG = ILNumerics.IO.HDF5.Layer_I.H5G;

using System.Diagnostics;
using System.ComponentModel;

namespace ILNumerics.IO.HDF5 {

    [LicenseProvider(typeof(RenbeRix.ILLicenseProvider))]
    [DebuggerTypeProxy(typeof(H5FileDebuggerProxy))]
    [DebuggerDisplay("{m_filename,nq}")]
    public partial class H5File : H5Group, IDisposable {
        /// <summary>
        /// Null until OpenCreate succeeds, then the HDF5 handle; Close resets it to -1.
        /// </summary>
        int? m_fid = null;
        protected string m_filename;
        readonly FileMode m_openMode;
        readonly FileAccess m_accessMode;
        bool m_disposed = false;
        /// <summary>
        /// Zero means no userblock is requested; otherwise it holds a power of two of at least
        /// 1024.
        /// </summary>
        readonly ulong m_userblockLength = 0;

        /// <summary>
        /// Open or create a HDF5 file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="openMode"></param>
        /// <param name="accessMode"></param>
        /// <param name="userblockLength">Length (in bytes) of a userblock at the beginning of the 
        /// created file. The userblock is always a power of 2 bytes in length, tho:
        /// 1024, 2048, 4096, 128^2=16384, 32768 and so on - up until 512^2=262144
        /// Set to -1 to use defaults. 
        /// See also http://pytables.github.io/usersguide/tutorials.html</param>
        public H5File(string filename,
            FileMode openMode = FileMode.OpenOrCreate,
            FileAccess accessMode = FileAccess.ReadWrite,
            long userblockLength = 0)
            : base(null, null) {
            // CHECK LICENSE
            System.ComponentModel.LicenseManager.Validate(typeof(H5File));

            // Whitespace-only names are rejected like null or empty ones, using -1 as the error
            // code.
            if (String.IsNullOrWhiteSpace(filename))
                throw new IOs.H5FopenException("The filename may not be null nor empty", -1);

            if (openMode == FileMode.Append)
                throw new NotSupportedException("FileMode.Append is not supported for HDF5!");
            if (accessMode == FileAccess.Write)
                throw new NotSupportedException("HDF5 does currently not support accessing files in write-only mode!");

            // The file is its own owning file and sits at the root path, so group code inherited
            // from H5Group resolves against this object.
            m_file = this;
            m_path = "/";
            m_filename = filename;
            m_openMode = openMode;
            m_accessMode = accessMode;
            // Zero or negative requests, including -1, leave the userblock unset. A request of
            // 3000 gives pw ≈ 11.55 and exPw = 12, so the userblock becomes 4096 bytes.
            if (userblockLength > 0) {
                // find next larger power of two
                double pw = Math.Log(userblockLength) / Math.Log(2);
                // The floor of 10 keeps every userblock at 1024 bytes or more.
                int exPw = (int)Math.Max(Math.Ceiling(pw), 10);
                // The result is 2^exPw: a request of 100 gives pw ≈ 6.6, which is raised to 10,
                // so the userblock becomes 1 << 10 = 1024 bytes.
                m_userblockLength = 1ul << exPw;
            } else
                m_userblockLength = 0;
        }

        /// <summary>
        /// Opens file using python-style flags
        /// </summary>
        public H5File(string filename,
            string filemode,
            long userblockLength = 0)
            : this(filename, openFlagsFromPyFlags(filemode), accessFlagsFromPyFlags(filemode), userblockLength) { }

        /// <summary>
        /// The handle (hid_t) of the open file
        /// </summary>
        /// <returns></returns>
        public int ID {
            get {
                if (m_disposed)
                    throw new ObjectDisposedException("The file has been closed and cannot get accessed! Try creating a new H5File object!");
                // No native file exists until this first read, so constructing an H5File touches
                // nothing on disk.
                OpenCreate(); // create lazily, on demand...
                // OpenCreate either sets m_fid or throws, so the default of 0 is not normally
                // returned.
                return m_fid.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Gets the filename of the file
        /// </summary>
        public string Filename {
            get { return m_filename; }
        }

        #region IDisposable implementation
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override string ToString() {
            return Filename;
        }

        #region send thread work to HDF thread 
        /// <summary>
        /// Runs func synchronously on the caller's thread and returns its result unchanged.
        /// </summary>
        internal outT Run<outT, inT1>(Func<inT1, outT> func, inT1 data) {
            return func(data);
        }

        #endregion
        #endregion
        #region methods and helpers
        /// <summary>
        /// The m_disposed flag makes repeated calls harmless. Close runs whether the call comes
        /// from Dispose or from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources) {
            if (m_disposed)
                return;
            Close();
            m_disposed = true;
        }

        protected virtual void OpenCreate() {
            // A handle of zero or more means the file is already open. After Close sets -1, this
            // check would reopen, but ID refuses access once the object is disposed.
            if (m_fid.HasValue && m_fid >= 0)
                return; // already open

            // The existence check decides which modes may proceed and, for OpenOrCreate, whether
            // to create or to open.
            bool fileExists = File.Exists(m_filename);
            bool create = false;
            IOF.open_create_flags openAccessFlag = IOF.open_create_flags.H5F_ACC_TRUNC;

            // map the file mode flags to HDF5
            switch (m_openMode) {
                // CreateNew fails on an existing file and needs write access; TRUNC is used
                // because the file is known not to exist.
                case FileMode.CreateNew:
                    if (fileExists)
                        throw new IOException(String.Format("Unable to create the file {0} because the file already exists! Check the file mode argument!", m_filename));
                    if (m_accessMode == FileAccess.Read)
                        throw new IOException("A newly created file cannot be accessed in readonly mode! Check the file access argument!");
                    create = true;
                    openAccessFlag = IOF.open_create_flags.H5F_ACC_TRUNC;
                    break;
                // Create overwrites any existing file, so it demands full read-write access.
                case FileMode.Create:
                    if (m_accessMode != FileAccess.ReadWrite)
                        throw new IOException("A newly created file can only be opened in read-write mode! Check the file access argument!");
                    create = true;
                    openAccessFlag = IOF.open_create_flags.H5F_ACC_TRUNC;
                    break;
                // Open never creates: a missing file throws, and Read maps to RDONLY while any
                // other access maps to RDWR.
                case FileMode.Open:
                    if (!fileExists)
                        throw new System.IO.FileNotFoundException(String.Format("The file {0} could not be opened. The file was not found.", m_filename));
                    if (m_accessMode == FileAccess.Read)
                        openAccessFlag = IOF.open_create_flags.H5F_ACC_RDONLY;
                    else
                        openAccessFlag = IOF.open_create_flags.H5F_ACC_RDWR;
                    create = false;
                    break;
                case FileMode.OpenOrCreate:
                    if (fileExists) {
                        if (m_accessMode == FileAccess.Read)
                            openAccessFlag = IOF.open_create_flags.H5F_ACC_RDONLY;
                        else
                            openAccessFlag = IOF.open_create_flags.H5F_ACC_RDWR;
                        create = false;
                    } else {
                        if (m_accessMode == FileAccess.Read)
                            throw new IOException(String.Format("The file '{0}' does not exist. The file could not be created because readonly access was requested. Check the file access argument!", m_filename));
                        // EXCL creates the file only if it is still absent, so a file that appears
                        // after the existence check makes H5Fcreate fail instead of being
                        // truncated.
                        openAccessFlag = IOF.open_create_flags.H5F_ACC_EXCL;
                        create = true;
                    }
                    break;
                // Truncate is handled as a create with TRUNC, so it also works when the file does
                // not exist yet.
                case FileMode.Truncate:
                    if (m_accessMode == FileAccess.Read)
                        throw new IOException("FileMode 'Truncate' cannot get combined with AccessMode 'Read'.");
                    create = true;
                    openAccessFlag = IOF.open_create_flags.H5F_ACC_TRUNC;
                    break;
                case FileMode.Append:
                    break;
            }

            // 0 is passed to H5Fcreate as the default creation property list unless a userblock
            // needs a custom one.
            int fcplist = 0;
            int faplist = IOP.H5Pcreate(IOP.H5P_CLS_FILE_ACCESS); // file access plist
            // With the strong close degree, closing the file also closes every object still open
            // in it, instead of leaving the file open until they are released.
            IOP.H5Pset_fclose_degree(faplist, IOF.close_degree_t.H5F_CLOSE_STRONG);

            try {
                // A userblock can only be set when a file is created; when an existing file is
                // opened, its stored userblock stays as it is.
                if (m_userblockLength > 0 && create) {
                    // we set out own blocklen - so need a derived plist: 
                    fcplist = IOP.H5Pcreate(IOP.H5P_CLS_FILE_CREATE);
                    // HDF5 accepts only a power of two of at least 512 here, which the rounding in
                    // the constructor guarantees.
                    int err = IOP.H5Pset_userblock(fcplist, m_userblockLength);
                    if (err < 0)
                        throw new ArgumentException("Unable to configure a userblock of length " + m_userblockLength.ToString());
                }

                if (create) {
                    // A negative handle signals failure and is passed on as the error code of
                    // H5FopenException.
                    m_fid = IOF.H5Fcreate(m_filename, (uint)openAccessFlag, fcplist, faplist);
                    if (m_fid < 0 && m_fid != null) {
                        var err = String.Format("Unable to create the file: {0}", m_filename);
                        throw new IOs.H5FopenException(err, (int)m_fid);
                    }
                } else {
                    m_fid = IOF.H5Fopen(m_filename, (uint)openAccessFlag, faplist);
                    if (m_fid < 0 && m_fid != null) {
                        var err = String.Format("Unable to open the file: {0}", m_filename);
                        throw new IOs.H5FopenException(err, (int)m_fid);
                    }
                }
            } finally {
                // The finally block releases both property lists whether creating or opening
                // succeeds or throws; the file handle does not depend on them once H5Fcreate or
                // H5Fopen returns.
                if (fcplist >= 0)
                    IOP.H5Pclose(fcplist);  // close creation plist
                if (faplist >= 0)
                    IOP.H5Pclose(faplist);   // close access plist
            }
        }


        void Close() {
            // A null or non-positive handle means the file was never opened or is already closed,
            // so nothing is done.
            if (m_fid != null && m_fid > 0) {
                try {
                    { // some debugging routines to find out why files don't close...
                        // The count includes the file's own identifier, so a value above 1 means
                        // other groups, datasets or attributes are still open.
                        int count = IOF.H5Fget_obj_count((int)m_fid, IOF.get_obj_count_or_get_obj_ids_flags.H5F_OBJ_ALL | IOF.get_obj_count_or_get_obj_ids_flags.H5F_OBJ_LOCAL);
                        if (count > 1)
                            Trace.WriteLine("Attempting to close HDF5 file with " + count + " object identifiers left open! "
                                + "(Please report this warning to support@vendor.example! Thanks)");
                    }
                    // Close failures are not thrown to the caller: H5Exception errors are written
                    // to trace output instead.
                    var ret = IOF.H5Fclose((int)m_fid);
                    if (ret < 0) {
                        var err = String.Format("Unable to close the file: {0}", Path.Combine(Environment.CurrentDirectory, m_filename));
                        throw new IOs.H5FcloseException(err, ret);
                    }
                } catch (IOs.H5Exception e) {
                    Trace.WriteLine("Error closing file: ");
                    Trace.WriteLine(e);
                } finally {
                    // The handle is set to -1 even if closing failed, so a second Close does
                    // nothing.
                    m_fid = -1;
                }
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~H5File() {
            // Runs only if Dispose was never called, because Dispose suppresses finalization.
            Dispose(false);
        }
        #endregion

    }
}
