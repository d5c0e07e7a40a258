namespace ILNumerics.IO.HDF5 {
    /// <summary>
    /// A named datatype stored in the file; it holds no data but can carry attributes.
    /// </summary>
    public class H5Datatype : H5Object {
        #region constructors

        /// <summary>
        /// Create a datatype object in a hdf5 file. The object does not represent any data.
        /// </summary>
        internal H5Datatype(H5File file, string path) : base(file, path) { }
        #endregion constructors


        #region public interface members
        public override H5ObjectTypes H5Type { get { return H5ObjectTypes.Datatype; } }

        public H5AttributeCollection Attributes {
            // A new collection is returned on every access; it is bound to this object's file and
            // path and holds no state of its own.
            get { return new H5AttributeCollection(this.File, this.Path); }
        }
        #endregion public interface members


    }
}
