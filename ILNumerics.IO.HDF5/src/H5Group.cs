using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using H5D=ILNumerics.IO.HDF5.Layer_I.H5D;
using H5S=ILNumerics.IO.HDF5.Layer_I.H5S;
using H5T=ILNumerics.IO.HDF5.Layer_I.H5T;
using H5G=ILNumerics.IO.HDF5.Layer_I.H5G;
using H5P=ILNumerics.IO.HDF5.Layer_I.H5P;
using H5O=ILNumerics.IO.HDF5.Layer_I.H5O;
using H5L=ILNumerics.IO.HDF5.Layer_I.H5L;
using H5Z=ILNumerics.IO.HDF5.Layer_I.H5Z;
using ILNumerics.IO.HDF5.Exceptions;
using System.Linq;
using ILNumerics.Storage;
using System.Runtime.InteropServices;
using System.Diagnostics.Contracts;


namespace ILNumerics.IO.HDF5 {
    /// <summary>
    /// Represents a group within an HDF5 file. 
    /// </summary>
    [DebuggerTypeProxy(typeof(H5GroupDebuggerProxy))]
    [DebuggerDisplay("Group {Name} Children: {Count,nq}")]
    public class H5Group : H5Collection<H5Object>, IH5Attributable {

        internal H5Group(H5File file, string path) 
            : base(file, path) {     }

        /// <summary>
        /// Creates a group object with the given name, not yet attached to any file.
        /// </summary>
        /// <param name="name">The name.</param>
		public H5Group(string name) :  base(null, name){ }

        #region Collection Properties

        private H5AttributeCollection m_attributes;

        /// <summary>
        /// Gets the collection of attributes attached to this HDF5 group.
        /// </summary>
        /// <value> The collection of attributes attached to this HDF5 group.</value>
        public H5AttributeCollection Attributes {
            get {
                if (m_attributes == null) {
                    m_attributes = new H5AttributeCollection(File,Path);
                }
                return m_attributes;
            }
        }

        #endregion

        #region Object Properties

        /// <summary>
        /// Gets the type of this H5Object. Any H5Object derived class will return H5ObjectTypes.Group
        /// </summary>
        /// <value>The returned type is always H5ObjectTypes.Group</value>
        public override H5ObjectTypes H5Type {
            get { return H5ObjectTypes.Group; }
        }
        #endregion

        /// <summary>
        /// Gets all datasets which are direct children of this group.
        /// </summary>
        public IEnumerable<H5Dataset> Datasets {
            get {
                var res = getObjects<H5Dataset>().Select(c => c.Value);
                return res;
            }
        }

        /// <summary>
        /// Gets all datatypes defined directly within this group.
        /// </summary>
        public IEnumerable<H5Datatype> Datatypes
        {
            get {
                var res = getObjects<H5Datatype>().Select(c => c.Value);
                return res;
            }
        }

        /// <summary>
        /// Gets child groups of this group.
        /// </summary>        
        public IEnumerable<H5Group> Groups {
            get {
                var res = getObjects<H5Group>().Select(c => c.Value);
                return res;
            }
        }

        /// <summary>
        /// Gets or sets the contents of this group based on the given name or relative path.
        /// </summary>
        /// <param name="name">The name or relative path of the contents to set or retrieve.</param>
        /// <value>
        /// The H5Object at the given path. Setting null removes the object, setting an object creates a hardlink to it.
        /// </value>
        /// <returns> H5Object</returns>
        /// 
        public H5Object this[string name] {
            get {
                var res = Get<H5Object>(name);
                return res;
            }
            set {
                if (value != null)
                    HardLink(name, value);
                else
                    Remove(name);
            }
        }

        /// <summary>
        /// Removes the child object with the specified name.
        /// </summary>
        /// <param name="name">The Name.</param>
        public void Remove(string name) {
            if(string.IsNullOrWhiteSpace(name))
                throw new H5Exception(
                   @"Error removing object from file: the name parameter must point to a valid object.");
            string groupname = getGroupNameFromPath(name);
            string objectname= getObjectNameFromPath(name);
            int H5G_id=-1;
            try {
                H5G_id = H5G.H5Gopen2(File.ID, Helper.CombinePath(Path, groupname), H5P.H5P_DEFAULT);
                // Only a positive id counts as a successfully opened group. Any failure, whether a
                // bad id, a negative delete result or a caught exception, falls through to the
                // throw below.
                if (H5G_id > 0) {
                    int res = H5L.H5Ldelete(H5G_id, objectname, H5P.H5P_DEFAULT);
                    if (res >= 0)
                        return;
                }
            } catch (Exception ex) {
                Trace.WriteLine("Unknown error while trying to delete link: " + name);
                Trace.WriteLine("Exception was thrown: " + ex.ToString());
            }
            finally {
                // The group handle is closed on every path, including the early return after a
                // successful delete.
                if (H5G_id > 0)
                    H5G.H5Gclose(H5G_id);
            }
            throw new H5Exception(string.Format("Unable to remove: {0}. An unknown error occoured.", name));
        }


        /// <summary>
        /// Adds an item to this H5Collection. <para/>
        /// 
        /// Overrides abstract method. This method is usually called from Construct().</summary>
        /// <param name="item">The item to add.</param>
        /// <exception cref="Exception">Throws an exception if the item is already contained by the file.</exception>
        public override void Add(H5Object item) {
            if (item==null) throw new ArgumentException("The given item was 'null'. Cannot add 'null' to the group!");
            // base.Add runs before the File check below, so an item already attached to a file is
            // passed to base.Add before the exception is thrown.
            base.Add(item);
            if (item.File != null) throw new ArgumentException("The item to add must not exist in any HDF5 file yet!");
            switch (item.H5Type) {
                case H5ObjectTypes.Group:
                    var group=item as H5Group;
                    // Creation is deferred: the lambda runs when the construction stack is built
                    // against a file. Attribute path and file must be set before the attributes'
                    // own stack is constructed.
                    ConstructionStack.Push(new ILCreationContext.Item {
                        H5Item = item,
                        CreateFunc = (obj) => {
                            // copy the path of the given group and the file information 
                            // to the attribute container of the given group:
                            group.Attributes.Path = group.Path;
                            group.Attributes.File = obj.File;
                            
                            // create the new HDF5 group:
                            NewGroup(obj.Path);
                            // write its attributes:
                            ((IH5Constructable)group.Attributes).ConstructionStack.Construct(obj.File);
                        }
                    });
                    break;                
                case H5ObjectTypes.Dataset:
                    var ds=item as H5Dataset;
                    // The dataset is created first, so its attributes have an existing object to
                    // attach to.
                    ConstructionStack.Push(new ILCreationContext.Item {
                        H5Item = item,
                        CreateFunc = (obj) => {
                            // create the new HDF5 dataset:
                            NewDataset(ds.Path, ds.Data, null, null, ds.FillValue, ds.Compression, ds.CompressionParameter);
                            // prepare attribute & file path settings:
                            ds.Attributes.Path = ds.Path;
                            ds.Attributes.File = obj.File;
                            // avoid a cached attribute source to be used:
                            ds.ClearCache();
                            // write attributes:
                            ((IH5Constructable)ds.Attributes).ConstructionStack.Construct(obj.File);
                        }
                    });
                    break;                        
                case H5ObjectTypes.Attribute:
                    // Attributes bypass the construction stack and go straight to this group's
                    // attribute collection.
                    Attributes.Add(item as H5Attribute);
                    break;                     
                case H5ObjectTypes.Link:
                    var lnk = item as H5Link;
                    ConstructionStack.Push(new ILCreationContext.Item {
                        H5Item = item,
                        CreateFunc = (obj) => {
                            // Link creation is likewise deferred until the group is constructed in
                            // a file.
                            if (lnk.LinkType == H5LinkTypes.Hard) {
                                HardLink(lnk.Path, lnk.Target);
                            }
                            else {
                                SoftLink(lnk.Path, lnk.Target);
                            }
                        }
                    });
                    break;                     
                case H5ObjectTypes.Others:
                    break;
                default:
                    break;
            }
            // check whether group is part of a file and makes dependent H5Object 
            // kid happy by building the construction tree up to this point:
            if (File != null)
                this.ConstructionStack.Construct(File);
        }

        /// <summary>
        /// Retrieves a child H5Object by relative path from this Object.
        /// </summary>
        /// <param name="relativePath">The relative path of the new child object.</param>
        /// <returns>An object of type T which has the relative path below the current object.</returns>
        public T Get<T>(string relativePath) where T: H5Object {
            // Relative paths resolve against this group's path. A wrong runtime type yields null
            // rather than an exception.
            string path = Helper.CombinePath(Path, relativePath);
            var retObj = Helper.GetObject(File, path);
            var res = retObj as T;
            return res;
        }

        /// <summary>
        /// Create a new dataset in this group.
        /// </summary>
        /// <param name="linkName">Name of the link to be created for this new object.</param>
        /// <param name="data">ILBaseArray object that holds the values for the dataset</param>
        /// <param name="maxdims">Maxdims.</param>
        /// <param name="datatype">.NET type or null/'typeof(void)' to refer to any type</param>
        /// <param name="fillvalue">The fillvalue.</param>
        /// <param name="compression">Sets te compression for this dataset</param>
        /// <param name="compParameter">Sets level of compression. Values range: [0..9 ] for Deflate, [ 0..32]  for SZIP</param>
        /// <returns>The dataset.</returns>
        internal H5Dataset NewDataset(string linkName, ILBaseArray data, ILBaseArray maxdims=null, Type datatype=null,
                                             object fillvalue=null, H5Compression compression = H5Compression.None,
                                             uint compParameter = 8) {
            using (ILScope.Enter(data, maxdims)) {
                linkName = linkName.Replace("\\", "/");

                // A path is split so the dataset is created inside its parent group, and that
                // group is created if it is missing. The remaining leaf name is then validated by
                // the recursive call.
                if (linkName.Contains('/')) {
                    string groupName = getGroupNameFromPath(linkName);
                    linkName = getObjectNameFromPath(linkName);
                    var group = Get<H5Group>(groupName);
                    if (group == null)
                        group = NewGroup(groupName);

                    return group.NewDataset(linkName, data, maxdims, datatype, fillvalue, compression, compParameter);
                }

                // The character check runs only on the leaf name, since any slashes were handled
                // above.
                linkName = linkName.Trim();
                // linkname should only contain only letters, digits and undersore
                if (!System.Text.RegularExpressions.Regex.IsMatch(linkName, @"^[a-zA-Z0-9_]+$")) {
                    throw new ArgumentException(string.Format(@"Error creating dataset '{0}': dataset names may only contain letters, digits and underscores!", linkName));
                }
                // make sure data!=null
                if (ILMathInternal.isnull(data)) {
                    throw new ArgumentNullException(string.Format(@"Error creating dataset '{0}': 'data' argument may not be null! Use ILMath.emtpy<T>() if an empty dataset was intended!", linkName));
                }

                // HDF5 limits dataspace rank to 32, and the stackalloc buffers below are sized by
                // this rank.
                if (data.S.NumberOfDimensions > 32) {
                    throw new ArgumentException(string.Format(@"Error creating dataset '{0}': the maximum number of dimensions for datasets is currently limited to 32 by the HDF5 library.", linkName));
                }

                int _ndims = data.S.NumberOfDimensions;
                // * create lengths array:   ( see: "http://www.hdfgroup.org/ftp/HDF5/current/src/unpacked/examples/h5_extend.c" )
                unsafe {
                    ulong* _lengths = stackalloc ulong[_ndims];
                    // HDF5 dataspaces list dimensions slowest-varying first, so the array's
                    // dimension lengths are stored reversed. For example, a 3x4x5 array gives
                    // _lengths = {5,4,3}.
                    for (int i = 0; i < _ndims; _lengths[i] = (ulong)data.S[_ndims - 1 - i], i++) ;

                    ulong* _maxlengths = stackalloc ulong[_ndims];
                    // specify maxlength arguments if provided:
                    // !!! NOTE:  this works on C-order arrays and needs appropriate permuation for FORTRAN-order arrays!!!!
                    if (!ILMathInternal.isnullorempty(maxdims)) {
                        if (!maxdims.IsVector) throw new ArgumentException(string.Format(@"Error creating dataset '{0}': provided argument for 'maxdims' must be vector shaped.", linkName));
                        // first convert array to uint64 type:
                        var _maxdims = (ILArray<UInt64>)ILMath.touint64(maxdims);
                        int ln = 0;
                        // fill into _maxlengths in right order 
                        for (; ln < _ndims && ln < _maxdims.Length; ++ln) {
                            UInt64 val = _maxdims.GetValue(ln);
                            // val is unsigned, so 'val < 0' can never hold; only the comparison
                            // with the current length can reject a value. The index mirrors the
                            // reversal used for _lengths, so maxdims element ln bounds array
                            // dimension ln.
                            if (val < 0 || val < _lengths[_ndims - 1 - ln])      // automatic implicit conversion of variable to unsigned type 
                                throw new ArgumentException(string.Format(@"Error creating dataset '{0}': no element in maxdims may be smaller than the corresponding dimension length as determined by 'data'! Check maxdims element at index {1}", linkName, ln.ToString()));
                            _maxlengths[_ndims - 1 - (ln)] = val;
                        }
                        // Dimensions not covered by a shorter maxdims vector become unlimited, so
                        // the dataset can grow without bound along them.
                        for (; ln < _ndims; ++ln)  // fills with max-values if maxdims has fewer dimensions than ndims
                            _maxlengths[_ndims - 1 - (ln)] = UInt64.MaxValue;
                    } else {
                        // With no maxdims given, every dimension is unlimited. This is only
                        // possible because the layout is chunked further down.
                        for (int ln = 0; ln < _ndims; _maxlengths[ln] = UInt64.MaxValue, ++ln) ;
                    }

                    // delaration of all resources that need cleanup (IDisposable pattern)
                    int dspace = -1, type = -1, dset = -1, pid = -1;      // id descriptors for the HDF5 internal resources
                    // A default GCHandle is not allocated, so the cleanup in finally only frees it
                    // when Alloc has actually run.
                    GCHandle datahandle=new GCHandle();                   // for a pinned pointer to fill value
                    try {
                        //* create dataspace/set dimensions and set resizing shape
                        dspace = H5S.H5Screate_simple(_ndims, _lengths, _maxlengths);
                        if (dspace < 0) throw new H5ScreateSimpleException(string.Format(@"Error creating dataset '{0}': could not create the dataspace. Check 'data' and 'maxdims' parameter!", linkName), dspace);

                        //* get type according to the passed .NET datatype
                        // if none was precised, use the type of data
                        if (datatype == null) {
                            type = H5T.getNativeType(data.GetElementType());
                        }
                        else {
                            // if a datatype was precised (even void) use it
                            type = H5T.getNativeType(datatype);
                        }

                        //* Dataset Creation properties:
                        pid = H5P.H5Pcreate(H5P.H5P_CLS_DATASET_CREATE);
                        if (pid < 0) throw new H5PcreateException(string.Format(@"Error creating dataset '{0}': unable to configure properties for the dataset.", linkName), pid);

                        // set a specific fillvalue
                        if (fillvalue != null) {
                            // Pinning keeps the boxed fill value from moving while HDF5 reads it
                            // through the raw pointer. The handle is freed right after the call,
                            // so the finally block skips it.
                            datahandle = GCHandle.Alloc(fillvalue, GCHandleType.Pinned);
                            int fillvalueId = H5P.H5Pset_fill_value(pid, H5T.getNativeType(fillvalue.GetType()), datahandle.AddrOfPinnedObject());
                            datahandle.Free();
                            if (fillvalueId < 0) throw new H5DcreateException(string.Format(@"Error creating dataset '{0}': could not set the fill value.", linkName), fillvalueId);
                        }

                        // configure for chunking in files with unlimited size
                        int id = H5P.H5Pset_layout(pid, H5D.layout_t.H5D_CHUNKED);
                        // Chunked layout is required because the dataspace above may have
                        // unlimited maximum dimensions.
                        if (id < 0) throw new H5DcreateException(string.Format(@"Error creating dataset '{0}': unable to configure chunked storage layout.", linkName), id);

                        // The HDF5 API HAS to have a well defined size for the chunksize. 
                        // However, we have designed the dataset to be extensible. Hence,
                        // we need to set the chunksizes only for those specified dims. of
                        // fixed length and let HDF5 decide about the remaining dims:

                        // secure all chunksizes to be at least size 1 since a chunk of
                        // size 0 is not valid!
                        for (int i = 0; i < _ndims; ++i)
                            if (_lengths[i] <= 0)
                                _lengths[i] = 1;
                        // now write these chunksizes. HDF5 will fit other dims automatically.
                        id = H5P.H5Pset_chunk(pid, _ndims, _lengths);
                        // _lengths doubles as the chunk shape, already adjusted so no chunk
                        // dimension is 0. The dataspace was created before this adjustment, so
                        // empty dimensions stay 0 in the data itself.
                        if (id < 0) throw new H5DcreateException(string.Format(@"Error creating dataset '{0}': unable to configure chunk size.", linkName), id);

                        //  set compression algorithms
                        if (compression == H5Compression.Deflate) {
                            // compParameter is unsigned, so only the upper bound can reject it.
                            // Assigning id inside the condition lets the exception report the HDF5
                            // error code. If the range check fails first, id keeps the value from
                            // H5Pset_chunk.
                            if (compParameter < 0 || compParameter > 9 || (id = H5P.H5Pset_deflate(pid, compParameter)) < 0)
                                throw new H5DcreateException(string.Format(@"Error configuring deflate copression for dataset '{0}': Make sure the compression parameter is in range [0..9]. Provided value: '{1}'", linkName, compParameter), id);
                        }
                        else if (compression == H5Compression.SZIP_Entropy) {
                            // SZIP requires an even pixels-per-block value of at most 32. The
                            // entropy-coding option mask is used here.
                            if (compParameter < 0 || compParameter > 32 || compParameter % 2 != 0
                                    || (id = H5P.H5Pset_szip(pid, H5Z.H5_SZIP_EC_OPTION_MASK, compParameter)) < 0)
                                throw new H5DcreateException(string.Format(@"Error configuring SZIP compression for dataset '{0}': Make sure the compression parameter is even, in range [0..32]. Provided value: '{1}'", linkName, compParameter), id);
                        }
                        else if (compression == H5Compression.SZIP_NearestNeighbor) {
                            // The nearest-neighbour variant has the same parameter rules as above
                            // but uses the NN option mask.
                            if (compParameter < 0 || compParameter > 32 || compParameter % 2 != 0
                            || (id = H5P.H5Pset_szip(pid, H5Z.H5_SZIP_NN_OPTION_MASK, compParameter)) < 0)
                                throw new H5DcreateException(string.Format(@"Error configuring SZIP compression for dataset '{0}': Make sure the compression parameter is even, in range [0..32]. Provided value: '{1}'", linkName, compParameter), id);
                        }

                        //*  create dataset       
                        string dsetpath = Helper.CombinePath(Path, linkName);
                        dset = H5D.H5Dcreate2(File.ID, dsetpath,   // name of parent and link name
                            type,       // what .net type to use as alias for elements 
                            dspace,     // data space for the elements to store 
                            H5P.H5P_DEFAULT,  // link create properties (current) 	
                            pid,        // some properties for the dataset to create 
                            H5P.H5P_DEFAULT);   // access properties 
                        if (dset < 0) throw new H5DcreateException(string.Format(@"Error creating dataset '{0}'. Make sure, the name does not exist already! Check the input parameter!", linkName), dset);

                        //* create and fill H5Dataset object 
                        var newdataset = new H5Dataset(File, dsetpath);
                        // The dataset object is only returned after its data has been written, so
                        // callers always receive a filled dataset.
                        newdataset.Set(data);
                        return newdataset;
                    } finally {
                        //*  cleanup
                        if (datahandle.IsAllocated)
                            datahandle.Free();
                        if (pid >= 0) H5P.H5Pclose(pid);
                        if (dspace >= 0) H5S.H5Sclose(dspace);
                        // Types obtained from getNativeType may be library-predefined native
                        // types, which must not be closed. Only derived types are released here.
                        if (type >= 0 && !H5T.isNativeType(type)) H5T.H5Tclose(type);
                        // Only the native dataset id is closed; the returned H5Dataset refers to
                        // the object by file and path, not by this id.
                        if (dset >= 0) H5D.H5Dclose(dset);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new hardlink for a given H5Object in the current group.
        /// </summary>
        /// <param name="name">The name the new link should get.</param>
        /// <param name="destinationPath">The path of the H5Object for which a new
        /// hardlink gets created. Must be relative to this group and point to the 
        /// destinations H5Object.</param>
        /// <exception cref="H5Exception">Throws an exception if input parameter are wrong.</exception>
        internal void HardLink(string name, string destinationPath) {
            if (string.IsNullOrWhiteSpace(destinationPath))
                throw new H5Exception(
                    @"Unable to create hardlink: the destination parameter must contain a valid object identifier.");
            H5Object obj = Get<H5Object>(Helper.CombinePath(Path, destinationPath));
            HardLink(name, obj);
        }

        /// <summary>
        /// Creates a hardlink for a given H5Object in the current group.
        /// </summary>
        /// <param name="name">The name the link should get.</param>
        /// <param name="obj">The object for which a new hardlink should
        /// be created.</param>
        /// <exception cref="H5Exception">Thrown if input parameters are wrong.</exception>
        internal void HardLink(string name, H5Object obj) {
            if (obj == null)
                throw new H5Exception(
                    @"Unable to create hardlink: obj parameter must not be null.");
            if (string.IsNullOrWhiteSpace(name))
                throw new H5Exception(
                    @"Unable to create hardlink: name parameter must contain a valid name for the new link.");
            // The source object may belong to another file; the link is created in this group's
            // file.
            int res = H5L.H5Lcreate_hard(obj.File.ID, obj.Path, File.ID, Helper.CombinePath(Path, name),
                H5P.H5P_DEFAULT, H5P.H5P_DEFAULT);
            if (res < 0)
                throw new H5Exception(
                    @"Unable to create hardlink: check the input parameters and make sure, the destination link does not already exist.");
        }

        /// <summary>
        /// Creates a softlink for an existing target in the given destination path name.
        /// </summary>
        /// <param name="linkname">The destination to save the soft link to.</param>
        /// <param name="targetPath">The path of the target to create the softlink for.</param>
        /// <exception cref="H5Exception">Thrown if parameters are wrong.</exception>
        internal void SoftLink(string linkname, string targetPath) {
            if (string.IsNullOrWhiteSpace(targetPath))
                throw new H5Exception(
                    @"Unable to create softlink: parameter targetPath must contain a path to the target object.");
            if (string.IsNullOrWhiteSpace(linkname))
                throw new H5Exception(
                    @"Unable to create softlink: parameter linkname must contain the name for the new link.");
            string groupname = getGroupNameFromPath(linkname);
            string objectname = getObjectNameFromPath(linkname);
            // A name containing a slash differs from its last segment, so the link is created in
            // the parent group. That parent is created if missing, and the call recurses with the
            // bare name.
            if (objectname != linkname) {
                var group = Get<H5Group>(groupname);
                if (group == null)
                    group = NewGroup(groupname);
                group.SoftLink(objectname, targetPath);
                return;
            }
            // The target path is stored as a path combined with this group's path; HDF5 resolves
            // soft links only when they are accessed, so the target need not exist yet.
            string target = Helper.CombinePath(Path, targetPath);
            int res = H5L.H5Lcreate_soft(target, File.ID, Helper.CombinePath(Path, objectname),
                H5P.H5P_DEFAULT, H5P.H5P_DEFAULT);
            if (res < 0)
                throw new H5Exception(
                    @"Unable to create softlink: check the input parameters and make sure, the destination link does not already exist.");
        }

        /// <summary>
        /// Creates a new group with a relative path from the current group.
        /// </summary>
        /// <param name="linkName">The path of the new group; must be relative to the current group.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"> - Thrown if linkname is null or whitespace</exception>
        /// <exception cref="H5GcreateException"> - Thrown if the group could not be created</exception>
        internal H5Group NewGroup(string linkName) {
            if (string.IsNullOrWhiteSpace(linkName))
                throw new ArgumentException(@"Invalid name: names for groups must be nonempty.");

            linkName = linkName.Trim(); // remove leading/trailing whitespaces

            // if slash contains slashes, enumerate over all intermediate groups
            // that do not yet exist and create them.
            if (linkName.Contains('/')) {
                // Empty segments from doubled or trailing slashes are dropped.
                string[] segments = linkName.Split(new string[] { @"/" }, StringSplitOptions.RemoveEmptyEntries);
                // an absolute path starts at the root of the file
                if (linkName.StartsWith("/") && segments.Length>0) {
                    // start creation at the root of the file:
                    var current = File.Get<H5Group>("/");
                    foreach(var seg in segments){
                        var seg2 = seg.Trim();
                        var newentity = current.Get<H5Group>(seg2);
                        // Existing groups along the path are reused; only missing segments are
                        // created.
                        current = newentity == null ? current.NewGroup(seg) : newentity;
                    }
                    return current;
                } else {
                    // relative to current group. use current as starting point:
                    var current = File.Get<H5Group>(Path);
                    // Existing groups along the relative path are reused; only missing segments
                    // are created.
                    return segments.Aggregate(current, (current_, seg) => 
                        current_.Get<H5Group>(seg.Trim()) ?? current_.NewGroup(seg.Trim()));
                }
            }

            int id = -1;
            try {
                // create new group
                string gname = Helper.CombinePath(Path, linkName);
                // The group id is only needed to check that creation succeeded; the returned
                // object refers to the group by path.
                id = H5G.H5Gcreate2(File.ID, gname,
                    H5P.H5P_DEFAULT, H5P.H5P_DEFAULT, H5P.H5P_DEFAULT);
                if (id < 0)
                    throw new H5GcreateException(@"Error creating group: check 'name' parameter!", id);
                return new H5Group(File, gname);
            }
            finally {
                if (id >= 0)
                    H5G.H5Gclose(id);
            }
        }


        private ILCreationContext ConstructionStack {
            [Pure]get { return ((IH5Constructable)this).ConstructionStack; }
        }

        /// <summary>
        /// Gets the group name from path.
        /// path can be a relative or an absolute path
        /// e.g.:
        /// path = "group_name/dataset_name"  -> "group_name/",
        /// path = "/group_name/dataset_name" -> "/group_name/"
        /// </summary>
        /// <param name="name">The path.</param>
        /// <returns></returns>
        [Pure]
        internal static string getGroupNameFromPath(string name) {
            // Example: "a/b/c" gives object name "c", and this returns "a/b/". A name without a
            // slash gives the empty string.
            if (name == null) return null;
            string datasetname=getObjectNameFromPath(name);
            return name.Substring(0, name.Length - datasetname.Length);
        }

        /// <summary>
        /// Gets the object name from path.
        /// Returns the last segment of the slash separated path.<para/>
        /// <b>Throws</b> no exception.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        [Pure]
        internal static string getObjectNameFromPath(string path) {
            if (path == null) return null;
            // Splitting on "/" always yields at least one element, so the empty-string return is
            // never reached for non-null input. A trailing slash gives an empty last segment.
            string[] paths = path.Split(new string[] { @"/" }, StringSplitOptions.None);
            if (paths.Length > 1)
                return paths[paths.Length - 1].Trim();
            else if (paths.Length > 0)
                return path.Trim();
            return string.Empty;
        }

    }
}
