using System.Diagnostics;


namespace ILNumerics.IO.HDF5
{
    /// <summary>
    /// Debugger proxy for <c>H5File</c>
    /// </summary>
    [DebuggerDisplay("{m_file.Filename}")]
    internal class H5FileDebuggerProxy {

        private H5File m_file;

        /// <summary>
        /// Initializes a new instance of the <see cref="H5FileDebuggerProxy" /> class.
        /// </summary>
        /// <param name="file">The file.</param>
        public H5FileDebuggerProxy(H5File file){
            m_file = file;
        }

        /// <summary>
        /// Return the root group, if any it exists.
        /// </summary>
        /// <value>
        /// The root group.
        /// </value>
        public H5Group Root {
            // The indexer result is cast with 'as', so the debugger shows null rather than
            // throwing if the root is not a group.
            get { return m_file["/"] as H5Group; }
        }
    }
}
