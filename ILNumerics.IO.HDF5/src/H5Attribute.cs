using System;
using ILNumerics.IO.HDF5.Exceptions;
using ILNumerics.IO.HDF5.Layer_I;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace ILNumerics.IO.HDF5 {

    [DebuggerTypeProxy(typeof(H5AttributeDebuggerProxy)), DebuggerDisplay("{Name} {Size,nq}")]
    public class H5Attribute : H5Object 
    {

        // Temporary storage for data that will be written to the HDF5 attributes when those 
        // are lazy-created.  Primarily a workaround for an HDF warning that pops up if you 
        // create and attribute with no data in it.
        ILBaseArray m_data4lazyCreation;

        string m_name;

        #region ctor 

        /// <summary>
        /// Binds to an attribute that already exists on the object at path in file; nothing is read
        /// until Get or Size is called.
        /// </summary>
        internal H5Attribute (H5File file, string path, string name) : base (file, path) 
        {
            m_name = name;
        }

        /// <summary>
        /// The standard constructor, named constructor. From implicit conversion operators.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public H5Attribute(string name, ILBaseArray data) : base(null, null)
        {

            // Data kept here is written only when the attribute is later added to a collection,
            // which avoids creating an attribute with no data in it.
            m_data4lazyCreation = data;
            m_name = name;
        }

        #endregion 

        public override H5ObjectTypes H5Type { get { return H5ObjectTypes.Attribute; } }

        public override string Name {
            get {
                return m_name;
            }
            internal set {
                m_name = value;
            }
        }


        /// <summary>
        /// Gets underlying, ILArray, list or number, that is used when creating the attribute
        /// </summary>
        internal ILBaseArray Data 
        {
            get { return m_data4lazyCreation; } 
        }


        #region OPERATORS

        public static implicit operator H5Attribute(ILBaseArray data) 
        {
            // Converted attributes have no name, file or path; the name is given when they are
            // added to a collection.
            H5Attribute rv = new H5Attribute(null, data);
            return rv;
        }


        public static implicit operator H5Attribute(double data)
        {
            H5Attribute rv = new H5Attribute(null, data);
            return rv;
        }
        public static implicit operator H5Attribute(int data)
        {
            // Integer and float scalars are widened to double, so the stored type is always double
            // for these conversions.
            H5Attribute rv = new H5Attribute(null, (double)data);
            return rv;
        }
        public static implicit operator H5Attribute(float data)
        {
            H5Attribute rv = new H5Attribute(null, (double)data);
            return rv;
        }
        #endregion

        #region R/W helpers 

        /// <summary>
        /// Set the state of this attribute to a given value. 
        /// If the attribute does not exist, write will create the attribute. 
        /// If an attribute with the same name do already exist, the attribute will be
        /// deleted from the file and a new attribute will be created in its stead. 
        /// </summary>
        /// <param name="A"></param>
        public void Set (ILBaseArray A) 
        {
            using (ILScope.Enter(A)) {

                // A null array means "delete": the named attribute is removed from its parent and
                // nothing is written.
                if (object.Equals(A, null)) {
                    // remove attribute from collection
                    H5AttributeCollection cA = new H5AttributeCollection(File, Path);
                    cA.Remove(Name);
                    return;
                }
                // if the attribute does not exist yet of it's dimension does not match with existing .. 
                // Reading Size opens the attribute, so it is read only for an existing attribute.
                ILSize dims = new H5AttributeCollection(File, Path).ContainsKey(Name) ? Size : null;
                // A shape change cannot be written in place, because an HDF5 attribute's dataspace
                // is fixed at creation; the entry is removed and re-added with the new data
                // instead. A missing attribute is added the same way.
                if (dims == null || !A.S.IsSameShape(dims)) {
                    H5AttributeCollection cA = new H5AttributeCollection(File, Path);
                    cA.Remove(Name);
                    cA.Add(Name, A);
                    return;
                }
                // open the attribute and write
                int gid = -1;
                int wid = -1;
                int t_id = -1;
                GCHandle handle = new GCHandle();
                try {
                    // First, it's necessary to grab the attribute
                    // The private nativeHandle gets set.
                    gid = Layer_I.H5O.H5Oopen(File.ID, Path, Layer_I.H5P.H5P_DEFAULT);

                    if (gid < 0) {
                        throw new ArgumentException("Error opening attribute: the referenced parent object could not be opened: " + Path);
                    }

                    wid = Layer_I.H5A.H5Aopen(gid, Name, Layer_I.H5P.H5P_DEFAULT);
                    if (wid < 0) {
                        throw new ArgumentException("Error opening attribute: could not open '" + Name + "'");
                    }

                    // Get the pointer to the internal .NET managed variable.  
                    // Keep it pinned in memory, so it doesn't move while HDF5 is accessing it.
                    handle = A.GetStorageHandle();
                    t_id = Layer_I.H5T.getNativeType(A.GetElementType());
                    // Without an allocated storage handle nothing is written, and the call returns
                    // without error.
                    if (handle.IsAllocated) {
                        int status = Layer_I.H5A.H5Awrite(wid, t_id, handle.AddrOfPinnedObject());
                        if (status < 0) {
                            throw new H5AwriteException("Error writing data to the attribute!", status);
                        }
                    }
                }
                finally {
                    // Resources are released in the reverse order of acquisition, so the attribute
                    // is closed before its parent object. Each id is closed only if it was
                    // actually obtained, so a failure at any step leaves no open handles.
                    if (handle.IsAllocated) {
                        handle.Free();
                    }
                    // Native type ids are predefined by the library and must not be closed; only
                    // derived types obtained for this element type are released.
                    if (t_id >= 0 && !Layer_I.H5T.isNativeType(t_id)) {
                        Layer_I.H5T.H5Tclose(t_id);
                    }
                    if (wid >= 0) {
                        Layer_I.H5A.H5Aclose(wid);
                    }
                    if (gid >= 0) {
                        Layer_I.H5O.H5Oclose(gid);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the value of this attribute from the file and returns to the caller; use for getting attribute's values (a bit cumbersome, but there you have it)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public ILRetArray<T> Get<T>() 
        {
            ILRetArray<T> rv;
            
            // Any temporaries created while reading are disposed when the scope ends; only rv is
            // handed back to the caller.
            using (ILScope.Enter()) {

                int gid = -1;
                int wid = -1;
                int sid = -1;
                int t_id = -1;
                GCHandle handle = new GCHandle();
                try {

                    gid = Layer_I.H5O.H5Oopen(File.ID, Path, Layer_I.H5P.H5P_DEFAULT);

                    if (gid < 0) {
                        throw new ArgumentException("Error opening attribute: the referenced parent object could not be opened: " + Path);
                    }

                    // Open the data set.
                    wid = Layer_I.H5A.H5Aopen(gid, Name, Layer_I.H5P.H5P_DEFAULT);
                    if (wid < 0) {
                        throw new ArgumentException("Error opening attribute: could not open '" + Name + "'");
                    }

                    // Need to create a memory datatype that corresponds to the .NET data type
                    t_id = Layer_I.H5T.getNativeType(typeof(T));
                    ILSize dims = Size;
                    // The buffer holds exactly NumberOfElements values of T; H5Aread fills it
                    // converted to t_id, so T must map to a native type the stored data can be
                    // converted to.
                    T[] rvTmp = ILMemoryPool.Pool.New<T> ((long)dims.NumberOfElements);

                    // Pin object to memory so GC doesn't move it while HDF5 is using its
                    // address.
                    handle = GCHandle.Alloc(rvTmp, GCHandleType.Pinned);

                    // Read.
                    if (handle.IsAllocated) {
                        int status = Layer_I.H5A.H5Aread(wid, t_id, handle.AddrOfPinnedObject());
                        if (status < 0) {
                            throw new H5AreadException("Error reading data from the attribute!", status);
                        }
                    }

                    // The pin is dropped before the buffer is handed to the array, so the GC can
                    // move it again; the check in finally prevents a second Free.
                    handle.Free();

                    // The pooled buffer is passed on to the returned array instead of being
                    // copied.
                    rv = ILMathInternal.array<T>(dims, rvTmp);
                }
                finally {
                    if (handle.IsAllocated) {
                        handle.Free();
                    }
                    if (sid >= 0) {
                        Layer_I.H5S.H5Sclose(sid);
                    }
                    // Unlike Set, the type id is closed without a native-type check.
                    if (t_id >= 0) {
                        Layer_I.H5T.H5Tclose(t_id);
                    }
                    if (wid >= 0) {
                        Layer_I.H5A.H5Aclose(wid);
                    }
                    if (gid >= 0) {
                        Layer_I.H5O.H5Oclose(gid);
                    }
                }
            }
            return rv;
        }



        /// <summary>
        /// Every read of Size opens the parent and the attribute in the file, so it throws if
        /// either is missing and costs a native round trip each time.
        /// </summary>
        public ILSize Size { get { return GetSize(); } }

        private ILSize GetSize() 
        {
            int gid = -1;
            int wid = -1;
            int sid = -1;
            try {

                // Open the parent
                gid = Layer_I.H5O.H5Oopen(File.ID, Path, Layer_I.H5P.H5P_DEFAULT);
                if (gid < 0) {
                    throw new ArgumentException("Error opening attribute: the referenced parent object could not be opened: " + Path);
                }

                // Open the attribute
                wid = Layer_I.H5A.H5Aopen(gid, Name, Layer_I.H5P.H5P_DEFAULT);
                if (wid < 0) {
                    throw new ArgumentException("Error opening attribute: could not open '" + Name + "'");
                }

                // Get the dataspace.
                sid = Layer_I.H5A.H5Aget_space(wid);

                // Read the dimensions and determine the size.
                int rank = Layer_I.H5S.H5Sget_simple_extent_ndims(sid);
                if (rank < 0) {
                    throw new H5SgetSimpleExtentNDimsException(String.Format("Unable to get the rank for the array: '{0}'", Path), rank);
                }
                unsafe {
                    ulong[] maxdimsU = new ulong[rank];
                    fixed (ulong* maxU = maxdimsU) {
                        // Only the current extent is requested; null skips the maximum extent.
                        Layer_I.H5S.H5Sget_simple_extent_dims(sid, maxU, null);
                    }
                    int[] dims = new int[rank];
                    for (int cnt = 0; cnt < rank; cnt++) {
                        // HDF5 reports extents slowest-varying first; reversing the order maps
                        // them onto the column-major ILSize, so a stored 3x4 extent (3 rows of 4
                        // in HDF5's row-major view) comes back as a 4x3 ILNumerics size with the
                        // same element order.
                        dims[cnt] = (int)maxdimsU[(rank - cnt) - 1];
                    }
                    // The conversion to int limits each dimension to int.MaxValue.
                    ILSize rv = ILMathInternal.size(dims);
                    return rv ;
                }
            }
            finally {
                if (sid >= 0) {
                    Layer_I.H5S.H5Sclose(sid);
                }
                if (wid >= 0) {
                    Layer_I.H5A.H5Aclose(wid);
                }
                if (gid >= 0) {
                    Layer_I.H5O.H5Oclose(gid);
                }
            }
        }
        #endregion

    }
}
