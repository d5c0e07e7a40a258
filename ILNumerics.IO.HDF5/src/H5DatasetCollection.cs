using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;




using ILNumerics.IO.HDF5.Exceptions;
using ILNumerics.IO.HDF5.Layer_I;
using System.Runtime.InteropServices;

namespace ILNumerics.IO.HDF5 {
    public class H5DatasetCollection : H5Collection<H5Dataset >{
        #region constructors
        public H5DatasetCollection(H5File file, string path) :
            base(file, path) {
        }
        #endregion
        #region dataset creation
        /// <summary>
        /// Creates a new Dataset within this group without assigning any data to it.
        /// 
        /// Note: empty slices of data (e.g. array with dimension length 0) are not supported! All data 
        /// are automatically chunked during the write. ILNumerics performs this automatically. 
        /// </summary>
        /// <param name="name">Name for the dataset</param>
        /// <param name="data">Initial data array. Supported types are all basic .NET types as defined in ILNumerics</param>
        /// <param name="maxdims">Specify 0 to allow a dimension to grow without bounds. Any 
        /// value greater than 0 is interpreted as size limit of that particular dimension. If 
        /// null or an empty array is given, all dimensions are allowed to grow in size without 
        /// bounds.</param>
        /// <param name="datatype">Optionally, a data type can be specified. The given data will 
        /// be converted to the target type. See H5T.getNativeType for further details. If no 
        /// output type is given, a best matching type will be chosen automatically. Note, you can 
        /// only specifiy types which are compatible to the input type (int precision can be 
        /// reduced, floating point not, for example). Conversion happens during the data write 
        /// which relies on good performance of the runtime's numeric conversion algorithms.</param>
        /// <returns>Newly create dataset.</returns>
        public unsafe H5Dataset Add(string name, ILBaseArray data, ILBaseArray maxdims = null, 
                                           Type datatype = null, object fillvalue = null) {
            // check relative name (only path below this object allowed!)
            if (name.Contains('/')) 
                throw new System.ArgumentException("The name of a dataset may not contain slashes! If you wish to create the dataset in a subgroup, navigate to the target group first and create the dataset there!");
            // Trimming happens after the slash check, but the pattern below rejects any inner
            // whitespace anyway.
            name = name.Trim(); 
            if (!Regex.IsMatch(name, "^[a-zA-Z0-9_]+$")) {
                throw new ArgumentException("Invalid name: the name for a dataset may only contain letters, digits and underscores!");
            }
            // check, if we have this object in this container arleady
            if ((from o in this
                 where o.Path == Helper.CombinePath(Path, name)
                 select o).Any() == true)
                throw new ArgumentException("A dataset with the same name already exists in the same group!");

            using (ILScope.Enter(data, maxdims)) {
                if (ILMathInternal.isnull(data))
                    throw new ArgumentNullException("Error creating dataset: 'data' argument may not be null! Use ILMathInternal.emtpy<T>() if an empty dataset was intended!");
                // HDF5 supports at most 32 dimensions.
                if (data.S.NumberOfDimensions > 32) throw new System.ArgumentException("Error creating dataset: the maximum number of dimensions for datasets is currently limited to 32 by the HDF5 library.");
                int ndims = data.S.NumberOfDimensions;
                                                            // prepare data size vector
                ulong* size = stackalloc ulong[ndims];          // use stack memory - do not pass 
                                                                // it to any asynchronous methods
                for (int i = 0; i < ndims; i++) size[i] = (ulong)data.S[ndims - i - 1]; // convert .NET - row based - to HDF layout!                                                        
                                                                // prepare maxdims
                ulong* dims = stackalloc ulong[ndims];          // use stack memory (faster)  - do not pass 
                                                                // it to any asynchronous methods
                // throw exception if validity check fails ...
                if (!ILMathInternal.isnullorempty(maxdims)) {
                    // maxdims must be a vector, because its elements are matched one by one to the
                    // data dimensions.
                    if (!maxdims.IsVector) {
                        throw new ArgumentException("Error creating dataset: a provided argument for 'maxdims' must be vector shaped.");
                    }
                    ILArray<ulong> mxd = ILMathInternal.touint64(maxdims);
                    int i = 0;
                    for (; i < ndims && i < mxd.Length; i++) {
                        ulong dim = ((ILBaseArray<ulong>)mxd).GetValue(i);
                        // A maxdims entry of 0 means unlimited and is exempt from this check. A
                        // positive entry below the current length of that dimension is rejected.
                        if (dim > 0 && dim < size[ndims - i - 1])
                            throw new ArgumentException("Error creating dataset: no element in " +
                                       "maxdims may be smaller than the corresponding dimension " +
                                       "length as determined by 'data'! Check maxdims element at index " +
                                       i);
                        // maxdims is indexed in ILNumerics order, so it is written reversed into
                        // dims. Example: maxdims = [0, 10] on 3x4 data gives dims = {10,
                        // MaxValue}.
                        dims[ndims - i - 1] = dim == 0 ? ulong.MaxValue : dim;
                    }
                    // Dimensions without a maxdims entry may grow without bounds.
                    for (; i < ndims; i++) dims[ndims - i - 1] = ulong.MaxValue;
                } else {
                    // maxdims is null or empty here, so every dimension may grow without bounds.
                    for (int i = 0; i < ndims; i++) dims[i] = ulong.MaxValue;
                }
                // A handle of -1 marks "not created", so the finally block closes only the handles
                // that were actually opened.
                int dspace = -1, typeid = -1, dset = -1, proplist = -1;
                GCHandle fillValPinHandle = default(GCHandle);
                try { 
                    // === create dataspace
                    dspace = H5S.H5Screate_simple(ndims, size, dims);
                    if (dspace < 0) 
                        throw new H5ScreateSimpleException(
                            "Error creating dataset: could not create the dataspace. Check 'data' and 'maxdims' parameter!",                             
                            dspace);
                    // === configure type
                    if (datatype == null) {
                        typeid = H5T.getNativeType(data.GetElementType());
                    } else {
                        // H5T verifies compatibility
                        typeid = H5T.getNativeType(datatype);
                    }
                    // === create properties list
                    proplist = H5P.H5Pcreate(ILNumerics.IO.HDF5.Layer_I.H5P.H5P_CLS_DATASET_CREATE);
                    if (proplist < 0)
                        throw new H5PcreateException(
                            "Error creating dataset: unable to configure properties for the dataset.",
                            proplist);
                    // === configure fillvalue
                    if (fillvalue != null) {
                        // pin the fill value to get a pointer
                        fillValPinHandle  = GCHandle.Alloc(fillvalue, GCHandleType.Pinned);
                        int err =
                            H5P.H5Pset_fill_value(proplist, 
                                                  H5T.getNativeType(fillvalue.GetType()), 
                                                  fillValPinHandle.AddrOfPinnedObject());
                        // The pin is released at once because the fill value is only needed during
                        // this call. Free clears IsAllocated, so the finally block does not free
                        // it a second time.
                        fillValPinHandle.Free();
                        if (err < 0)
                            throw new H5DcreateException("Error creating dataset: could not set the fill value.",
                                                         err);
                    }
                    // === configure chunking
                    // a chunk must be a least 1 item large in each dimension
                    int err2 = H5P.H5Pset_layout(proplist, H5D.layout_t.H5D_CHUNKED);
                    if (err2 < 0)
                        throw new H5DcreateException("Error creating dataset: unable to configure chunked storage layout.",
                                                     err2);
                    // Reuses the size array as the chunk dimensions, so one chunk holds all the
                    // initial data. Each chunk dimension must be at least 1, so a length of 0 is
                    // raised to 1. The dataspace was already created from size, so changing it
                    // here does not affect the dataspace.
                    for (int i = 0; i < ndims; i++) if (size[i] <=1) size[i]=1;
                    err2 = H5P.H5Pset_chunk(proplist, ndims, size);
                    if (err2 < 0)
                        throw new H5DcreateException("Error configuring dataset: unable to configure chunk size.",
                                                     err2);
                    // === create dataset
                    string dspath = Helper.CombinePath(Path, name);
                    dset = H5D.H5Dcreate2(File.ID, dspath, typeid, dspace, 0, proplist, 0);
                    if (dset < 0)
                        throw new H5DcreateException("Error creating dataset: an unknown error occoured. Check the input parameter and the error code returned!", dset);
                    // === create new H5 object
                    H5Dataset theDS = new H5Dataset(File, dspath);
                    // The initial data is written through a new H5Dataset object, not through the
                    // dset handle, which is closed in the finally block.
                    theDS.Set(data); // ==> write initial data
                    // register & return new dataset                   
                    ((ICollection<KeyValuePair<string, H5Dataset>>)((object)this as IDictionary<string, H5Dataset>)).Add(new KeyValuePair<string, H5Dataset>(name, theDS));
                    return theDS;
                } finally {     // free resources
                    if (fillValPinHandle.IsAllocated) fillValPinHandle.Free();
                    if (proplist >= 0) H5P.H5Pclose(proplist);
                    if (dspace >= 0) H5S.H5Sclose(dspace);
                    // Only non-native type ids are closed here; native type ids are left open.
                    if (typeid >= 0 && !H5T.isNativeType(typeid)) H5T.H5Tclose(typeid);
                    if (dset >= 0) H5D.H5Dclose(dset);
                }
            } 
        }

        #endregion
    }
}
