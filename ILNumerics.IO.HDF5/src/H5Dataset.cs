using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using ILNumerics;
using ILNumerics.Data;
using ILNumerics.IO.HDF5.Layer_I;
using ILNumerics.Storage;

namespace ILNumerics.IO.HDF5
{
    /// <summary>
    /// A HDF5 dataset - holding numerical values with a shape
    /// </summary>
    [DebuggerTypeProxy(typeof(H5DatasetDebuggerProxy))]
    [DebuggerDisplay ("Dataset {Name} {Size,nq}")]
    public partial class H5Dataset : H5Object, IH5Attributable
    {
        #region private memebers

        // for lazy initialization:  If a H5Dataset was constructed with the public 
        //                           constructor, then ILArray data will be kept in 
        //                           this member until the file gets connected to an actual file/H5 object
        private ILBaseArray m_data4lazyCreation;    // set to null once creation is done!

        private H5Compression? m_compression = null;

        private uint? m_compressionParameter = null;

        private object m_fillValue = null;
       
        private H5AttributeCollection m_attributes = null;

        #endregion

        #region internal memebers

        /// <summary>
        /// holds numeric data which gets written to the HDF5 file on next flush. Created during lazy insert
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ILBaseArray Data 
        {
            get
            { 
                return m_data4lazyCreation; 
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal object FillValue {
            get { 
                return m_fillValue; 
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Get the current shape (=size) of this dataset
        /// </summary>
        public ILSize Size 
        {
            get
            { 
                ILSize maxSize; 
                // Every access opens the dataset in the file, so callers needing the size several
                // times should keep it.
                return GetSize(out maxSize);
            }
        }

        /// <summary>
        /// Get the current maximum shape (size) this dataset 
        /// 
        /// The maximum size may be set to UInt64.MaxValue. 
        /// In this case, the dataset may grow without a limit, and MaxSize reports 
        /// that dimension as int.MaxValue. ILInt comes with a 
        /// pre-configured maximum size for each array, which equals Int64.MaxValue. 
        /// This allows to create ILArrays in "unlimited" size while maintaining
        /// backwards compatibility to .NET int.
        /// </summary>
        public ILSize MaxSize 
        {
            get
            {
                // MaxSize and Size each query the file separately. Reading both costs two opens.
                ILSize maxSize; GetSize(out maxSize); return maxSize;
            }
        }

        /// <summary>
        /// Get the compression setting for this dataset.
        /// 
        /// The compression is selected at creation. When creating this object with the public constructor, the compression will be lazily created with the first flush. Any setter calls between creation of the object and flush will have no effect on the file. If the dataset already exists, the compression setting is retrieved from the file on demand.
        /// </summary>
        public H5Compression Compression 
        {
            get
            { 
                // A null cache means the value has not been read yet, or was cleared by
                // ClearCache, so it is loaded from the file.
                if (m_compression == null) 
                    getCompression (); 
                // If loading leaves the value unset, the enum default is returned.
                return m_compression.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Get the compression parameter for this dataset.
        /// 
        /// The parameter is selected at creation. When creating this object with the public constructor, the parameter will be lazily created with the first flush. Any setter calls between creation of the object and flush will have no effect on the file. If the dataset already exists, the compression parameter is retrieved from the file on demand.
        /// </summary>
        public uint CompressionParameter 
        {
            get 
            { 
                if (m_compressionParameter == null) 
                    getCompression (); 
                // If loading leaves the value unset, 0 is returned.
                return m_compressionParameter.GetValueOrDefault(); 
            }
        }

        #endregion

        #region public methods
            
        /// <summary>
        /// Get the fill value for this dataset.
        /// 
        /// The dataset's value is only defined for those elements actually being written to the file. Not stored elements of the dataset have no defined value. This could lead to arbitrary results on reading these elements back. To overcome this problem, a user defined value can be assigned to the dataset to determine the result for elements without any defined value. This value is called the fill value and has to have the same type as the array that will be stored in the dataset.
        /// If the fill value is actually defined, it is returned by this call. Otherwise null is returned.
        /// </summary>
        /// <typeparam name="T">The type of array elements stored in this dataset</typeparam>
        /// <returns>Returns the fill value of the dataset or null</returns>
        /// <exception cref="ILNumerics.IO.HDF5.Exceptions.H5DopenException">Thrown if the dataset could not be opened.</exception>
        public object GetFillValue<T>() 
        {
			// Before the dataset is attached to an open file, only the value given to the
			// constructor is known, so it is returned as is.
			if (File == null || File.ID <= 0)
            {
					return m_fillValue;
            }

            // open an existing dataset
			int dataset_id = -1;
			int plist_id = -1;
			// Every HDF5 status below is checked, and negative values raise exceptions.
			int status;

			try {
				// open the dataset
				dataset_id = H5D.H5Dopen2(File.ID, Path, 0);

				// check for errors
				if (dataset_id < 0) throw new IO.HDF5.Exceptions.H5DopenException(
					string.Format(
                        "Unable to open the dataset at '{0}'. Check name and file!", Path),
                        dataset_id);

				// Get creation property list
				plist_id = H5D.H5Dget_create_plist(dataset_id);

				//read the fill value
				H5D.fill_value_t fillValueUsable = H5D.fill_value_t.H5D_FILL_VALUE_DEFAULT;
				// Only a user-defined fill value is read back. Default or undefined fill values
				// return null and reset the cached value.
				status = H5P.H5Pfill_value_defined(plist_id, ref fillValueUsable);
				if (status < 0) throw new IO.HDF5.Exceptions.H5DreadException(
					"Error reading the status of the fill value configuration from dataset.", 
					status);

				// If fill value is actually defined, read the value from the property list 
				if (fillValueUsable == H5D.fill_value_t.H5D_FILL_VALUE_USER_DEFINED)
				{
					// T must be a blittable value type. Pinning the boxed instance lets HDF5 write
					// the fill value straight into it.
					object fill_value = Activator.CreateInstance(typeof(T));
					
					// pin memory for marshalling
					GCHandle pinnedData = GCHandle.Alloc(fill_value, GCHandleType.Pinned);
					IntPtr data = pinnedData.AddrOfPinnedObject();
					
					// Marshal fill value
					status = H5P.H5Pget_fill_value(plist_id, H5T.getNativeType(typeof(T)), data);
					
					// Release pinned memory
					pinnedData.Free();

					if (status < 0) throw new IO.HDF5.Exceptions.H5DcreateException(
					    string.Format("Error retrieving fill value for dataset '{0}'.", Path), status);
					// The value read from the file replaces the cached one, so FillValue reflects
					// the file after this call.
					m_fillValue = fill_value;
					return fill_value;
				} else { // If the fill value is not defined, return null
					m_fillValue = null;
					return null;
				}
			}
			finally
			{
				// close open resources
				if (dataset_id >= 0)
					H5D.H5Dclose(dataset_id);
				if (plist_id >= 0)
					H5P.H5Pclose(plist_id);
			}
		}
        
        /// <summary>
        /// Get a part of an HDF5 dataset
        /// </summary>
        /// <typeparam name="T">Datatype of the dataset/array as defined in HDF5 file</typeparam>
        /// <param name="range">Limit the elements to retrieve. Use ILMath range specificaitions to select a subarray from an array. This set will always be interpreted as iset dimension. The size of an array might be limited by physical restrictions. Most surely arrays bigger than 4GB need to be partially read (64bit only)</param>
        public ILRetArray<T> Get<T>(params ILBaseArray[] range) 
        {
            // The scope releases the range arrays when the method returns, including on
            // exceptions.
            using (ILScope.Enter(range)) 
            {
                // open an existing dataset
				int dataset_id = -1;
				int filespace = -1;
				int memspace = -1;
				int H5T_type = -1;

				// The default GCHandle is unallocated, which lets finally tell whether pinning
				// happened.
				GCHandle pinnedData = new GCHandle();

				try {
					// open the dataset
					dataset_id = H5D.H5Dopen2(File.ID, Path, 0);

					// check for errors
                    if (dataset_id < 0) throw new IO.HDF5.Exceptions.H5DopenException(
						string.Format(
                            "Unable to open th dataset '{0}'. Check the name and file!", Path), 
                            dataset_id);

					// get the native datatype of the requested element type
                    int nativeType = H5T.getNativeType(typeof(T));
					// get the datatype of the dataset
 					H5T_type = H5D.H5Dget_type(dataset_id);
					if (!dataTypesClassMatch(H5T_type, nativeType)) {
					    string msg = string.Format(
                            "Umatching dataset element type while reading from dataset '{2}'. Requested type ({0}) Stored datatype ID ({1})",
                            typeof(T).Name, H5T_type, Path);
						Trace.TraceInformation (msg);
					}

                    ILSize target_size = this.Size;

                    // provide a buffer for the values.
                    T[] data;

                    // Without a range, passing 0 for both spaces (H5S_ALL) reads the complete
                    // dataset into a buffer sized from the current extent.
                    if (range == null || range.Length == 0)
                    {
                        data = ILMemoryPool.Pool.New<T>(target_size.NumberOfElements);
                        pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

                        // read data
                        int status = H5D.H5Dread(dataset_id, nativeType, 0, 0, 0, pinnedData.AddrOfPinnedObject());
                        if (status < 0) throw new IO.HDF5.Exceptions.H5DreadException(
                            string.Format("Error reading data from the dataset '{0}'.", Path), status);
                        // Handles freed early are no longer allocated, so the check in finally
                        // does not free them a second time.
                        pinnedData.Free();

                        // The buffer was filled in the reversed order, which matches ILNumerics'
                        // column-major layout for target_size.
                        return ILMathInternal.array<T>(target_size, data);
                    } else {
                        // what is relatively fast to read from HDF5 file?
                        // reading continuous blocks of memory which were written in one unit:
                        // reading the entire file 

                        // read subarray into dense target array:
                        ILRightSideRange rng = new ILRightSideRange(target_size, range);

                        // create dataspace in file
                        filespace = H5D.H5Dget_space(dataset_id);

                        if (createHyperslabSelection(rng, filespace))
                        {
                            // create dense array in memory as transfer buffer and target
                            unsafe
                            {
                                // The memory buffer is dense with the shape of the selection,
                                // again in reversed dimension order, so it matches the file
                                // hyperslab element by element.
                                ulong* dims = stackalloc ulong[rng.Size.NumberOfDimensions];
                                for (int i = 0; i < rng.RangeArray.Length; i++)
                                    dims[i] = (ulong)rng.Size[rng.RangeArray.Length - 1 - i];

                                // create transfer buffer space in memory
                                memspace = H5S.H5Screate_simple(rng.RangeArray.Length, dims, dims);

                                data = ILMemoryPool.Pool.New<T>(rng.Size.NumberOfElements);
                                pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

                                // read the hyperslab selection from file into memory
                                int status = H5D.H5Dread(dataset_id, nativeType, memspace, filespace, 0, pinnedData.AddrOfPinnedObject());
                                if (status < 0) throw new IO.HDF5.Exceptions.H5DreadException(
                                    string.Format("Error reading data from the dataset '{0}'.", Path), status);
                                pinnedData.Free();
                                // The returned array owns the pooled buffer, which is unpinned
                                // right before.
                                return ILMathInternal.array<T>(rng.Size, data);
                            }
                        } else {
                            // no hyperslab possible: retrieve all data and select the subarray
                            return Get<T>()[range];
                        }
                    }
				}
				finally
				{
					// close open resources
					if (pinnedData.IsAllocated)
						pinnedData.Free();
					if (filespace >= 0)
						H5S.H5Sclose(filespace);
					if (memspace >= 0)
						H5S.H5Sclose(memspace);
					if (H5T_type >= 0)
						H5T.H5Tclose(H5T_type);
					if (dataset_id >= 0)
						H5D.H5Dclose(dataset_id);
				}
        
			}
        }

        /// <summary>
        /// Store data into this dataset
        /// </summary>
        /// <param name="A">The array with the new data. The number of dimensions in A may not exceed the number of dimensions of the dataset</param>
        /// <param name="range">Give the subset of this data set to receive the new data. Its size in each dimension needs to match the corresponding size in array A</param>
        public void Set(ILBaseArray A, params ILBaseArray[] range) 
        {
            // Both scopes release their arrays on exit, also when validation throws.
            using (ILScope.Enter(range)) 
            using (ILScope.Enter(A)) 
            {
                // check dimensionalitiy of 'A' is lower or equal than the dataset's dimensionality
                ILSize selfSize = Size;

                // A may have fewer dimensions than the dataset, because the missing trailing
                // dimensions count as 1, but never more.
                if (A.S.NumberOfDimensions > selfSize.NumberOfDimensions)
                {
                    throw new ArgumentException(
                        string.Format(
                            "Unable to store the array into dataset '{0}'. The number of dimensions must not exceed the number of existing dimensions for the dataset.", Path)); 
                }

                // do we have a range specification?
                bool hasRangeSpecification = (range != null && range.Length > 0);

                // All ids start at -1 so finally closes only what was opened before any failure.
                int dataset_id = -1;    // file handles
                int filespace  = -1;
                int memspace   = -1;
                int memtype    = -1;
                int status;

                GCHandle pinnedData = new GCHandle();

				try {
					// open the dataset
					dataset_id = H5D.H5Dopen2(File.ID, Path, 0);

					// check for errors
					if (dataset_id < 0) throw new IO.HDF5.Exceptions.H5DopenException(
						string.Format(
                            "Unable to open th dataset '{0}'. Check the name and file!", Path), 
                            dataset_id);

                    ILLeftSideRange rng = new ILLeftSideRange(selfSize, range);
                    // A may hold more elements than the range addresses, but never fewer.
                    // Otherwise the write would read past A's buffer.
                    if (hasRangeSpecification && A.S.NumberOfElements < rng.Size.NumberOfElements)
                    {
                        throw new ArgumentException("If a range is defined, A must contain at least the number of elements addressed by range.");
                    }

                    // determine size array for writing, which includes an extension of the dataset;
                    // first dimension in A's shape is largest dimension in the dataset.
                    // If the dimensions are given in MAT file format, reverse it for HDF5
                    if (!hasRangeSpecification || rng.Expanding) {
                        unsafe {
                            // The new extent is built in HDF5 order, slowest dimension first.
                            // Dataset dimensions beyond A's rank get size 1. For example, a 5 x 2
                            // array A on a 3-D dataset gives {1,2,5}.
                            ulong* dims = stackalloc ulong[selfSize.NumberOfDimensions];
                            for (int i = 0; i < selfSize.NumberOfDimensions; i++)
                            {
                                if (i < A.S.NumberOfDimensions)
                                {
                                    // Without a range, the dataset is resized to A's exact shape,
                                    // which can shrink it as well as grow it.
                                    if (!hasRangeSpecification)
                                        dims[selfSize.NumberOfDimensions - 1 - i] = (ulong)A.S[i];
									else {
										// With an expanding range, a dimension that the range does
										// not enlarge (ExpandDimensions <= 0) keeps its current
										// size.
										if (rng.ExpandDimensions[i] <= 0)
                                        	dims[selfSize.NumberOfDimensions - 1 - i] = (ulong)selfSize[i];
										else
											dims[selfSize.NumberOfDimensions - 1 - i] = (ulong)rng.ExpandDimensions[i];
									}
                                }
                                else
                                    dims[selfSize.NumberOfDimensions - 1 - i] = 1;
                            }
                            // Changing the extent can fail, for example past the maximum size, and
                            // then an exception is raised before anything is written.
                            status = H5D.H5Dset_extent(dataset_id, dims);
                            if (status < 0)
                                throw new IO.HDF5.Exceptions.H5DsetExtentException(
							        "unable to extend the datasets dimensions", status);
                        }
                    }
                    // The file dataspace is fetched only after the possible resize, so it reflects
                    // the new extent.
                    filespace = H5D.H5Dget_space(dataset_id);

                    if (!hasRangeSpecification)
                    {
                        // get the data to write
                        pinnedData = A.GetStorageHandle();   

                        // get the datatype of the dataset
                        memtype = H5T.getNativeType(A.GetElementType());

                        // write the data
                        if (pinnedData.IsAllocated)
                        {
                            // Memory space 0 (H5S_ALL) makes HDF5 treat A's buffer as having the
                            // full file extent just set above. The element counts therefore match.
                            status = H5D.H5Dwrite(dataset_id, memtype, 0, filespace, 0, pinnedData.AddrOfPinnedObject());
                            if (status < 0)
                                throw new IO.HDF5.Exceptions.H5DwriteException(
							        "Error writing data to the dataset!", status);
                        }
                        return;
                   } else {
                        // range is defined - as well as A
                        // what is relatively fast to write into HDF5 file?
                        // out-of-order values are the tricky part

                        if (createHyperslabSelection(rng, filespace))
                        {
                            // select subset to write
                            unsafe
                            {
                                ulong* dims = stackalloc ulong[rng.Size.NumberOfDimensions];
                                // The dimensions are reversed into HDF5 order, the same as when
                                // reading.
                                for (int i = 0; i < rng.RangeArray.Length; i++)
                                    dims[i] = (ulong)rng.Size[rng.RangeArray.Length - 1 - i];

                                // create transfer buffer space in memory
                                memspace = H5S.H5Screate_simple(rng.RangeArray.Length, dims, dims);
                            }

                            // get the datatype of the dataset
                            memtype = H5T.getNativeType(A.GetElementType());

                            // get data pointer
                            pinnedData = A.GetStorageHandle();

                            // The memory space has the range's shape, so the elements of A are
                            // written into the selected hyperslab in storage order.
                            status = H5D.H5Dwrite(dataset_id, memtype, memspace, filespace, 0, pinnedData.AddrOfPinnedObject());
                            pinnedData.Free();
                            if (status < 0)
                                throw new IO.HDF5.Exceptions.H5DwriteException(
							        "Error writing data to the dataset!", status);
                        } else {
                            // Unlike Get, writing has no fallback through a full read, so an
                            // irregular range is refused.
                            throw new ArgumentException("The range specification given is not suitable to be used with HDF5. Consult the online manual at http://docs.example/hdf5-datasets.html for a collection of hyperslab capable range definitions!");
                        }
                    }
                }
				finally
				{
					// close open resources
					if (pinnedData.IsAllocated)
						pinnedData.Free();
					if (filespace >= 0)
						H5S.H5Sclose(filespace);
					if (memspace >= 0)
						H5S.H5Sclose(memspace);
					if (dataset_id >= 0)
						H5D.H5Dclose(dataset_id);
				}
            }
        }
        
        #endregion

        #region internal methods

        /// <summary>
        /// Clears all cached data from this dataset. Used to insert data before closing file and use afterwards in deferred smode
        /// </summary>
        internal void ClearCache()
        {
            // Resetting to null makes the next Compression or CompressionParameter access read the
            // settings from the file again.
            m_compression = null;
            m_compressionParameter = null;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Create a hyperslab selection if possible. If not possible: return false
        /// </summary>
        /// <param name="rng">The array/index deifning the subarray in this dataset</param>
        /// <param name="dataspace_id">File handle to an open dataset</param>
        /// <returns>True, if the given range can be converted to hyperslab selection, false otherwise</returns>
        private unsafe bool createHyperslabSelection(ILRange rng, int dataspace_id) 
        {
            ILSize sz = this.Size;
            int dimensionCount = sz.NumberOfDimensions;
            // A hyperslab needs exactly one index list per dataset dimension. Any other range
            // shape makes this return false, and the caller falls back or throws.
            if (dimensionCount == rng.RangeArray.Length) {
            	// each dimension is selected as a whole:
				ulong* offset_array = stackalloc ulong[dimensionCount]; 
				ulong* count_array  = stackalloc ulong[dimensionCount];
				ulong* stride_array = stackalloc ulong[dimensionCount];
				ulong* block_array  = stackalloc ulong[dimensionCount];
				for (int i = 0; i < dimensionCount; i++)
				{
					// Range dimensions are taken in reverse order, so index i matches HDF5's
					// slowest-first dimension order, as in GetSize.
					ILIntList dim = rng.RangeArray[dimensionCount - 1 - i];
					ulong offset = 0, count = 0, stride = 0, block = 0;
					if (!isRegular(dim, ref offset, ref count, ref stride, ref block)) {
						return false;
					}
					offset_array[i] = offset;
					count_array[i] = count;
					stride_array[i] = stride;
					block_array[i] = block;
				}
 
				// create hyperslab in file
				int status = H5S.H5Sselect_hyperslab(dataspace_id, H5S.seloper_t.H5S_SELECT_SET, offset_array, stride_array, count_array, block_array);
				if (status < 0)
					throw new IO.HDF5.Exceptions.H5Exception("Error converting subarray expression to hyperslab selection. Has the file changed?"); 


				// The selection replaces any earlier one on this dataspace, because H5S_SELECT_SET
				// is used.
				return true;
				}
			return false;
		}
        
        /// <summary>
        /// Check, if the indices of a dimension are regular enough to be selected by a hyperslab
        /// </summary>
        /// <param name="dim">Indices for one dimension</param>
        /// <param name="offset">Start of the selection</param>
        /// <param name="count">Number of selected blocks</param>
        /// <param name="stride">Distance between blocks</param>
        /// <param name="block">Size of a block</param>
        /// <returns>True, if the indices can be expressed as hyperslab, false otherwise</returns>
        private bool isRegular(ILIntList dim, ref ulong offset, ref ulong count, ref ulong stride, ref ulong block)
        {
	        using (ILScope.Enter ()) {
	            int[] arr = dim.GetArray ();
	            // A single entry is selected with stride 1 and block 1. A negative entry comes
	            // from an unlimited dimension: for example -4 gives offset 0 and count 5.
	            if (dim.Count == 1) { // special case: only 1 element (dimension)
	                stride = 1; block = 1;
	                if (arr [0] < 0) {
	                    // dimension is unlimited
	                    offset = 0; count = (ulong)((-arr [0]) + 1); // count: choose minimum number of elements
	                } else {
	                    // "normal : limitd dimension
	                    offset = (ulong)arr [0]; count = 1;
	                }
	                return true;
	            }
	            // With an empty index list, nothing is selected in this dimension. Stride and
	            // block keep the caller's initial 0.
	            if (dim.Count == 0) {
	                count = 0;
	                offset = 0;
	                return true;
	            }

	            // take the first 2 and determine distance. THat's equal remaining distances in
	            // all cases: dims are monotonically increasing and regular
	            if (arr [0] < 0 || arr [1] < 0) {
	                return false;
	            }
	            // The gap between the first two indices fixes the stride for the whole list. For
	            // example, [2,5,8] gives offset 2, count 3, stride 3 and block 1. Lists such as
	            // [2,5,9], or lists that fall or repeat, are rejected.
	            int distance = arr [1] - arr [0];
	            // Only strictly increasing lists qualify, because a hyperslab cannot describe
	            // reversed or repeated indices.
	            if (distance <= 0)
	            { // increasing only
	                return false;
	            }
	            for (int i = 2; i < dim.Count; i++) {
	                if (arr [i] < 0) {
	                    return false;
	                }
	                // Every later step must equal the first one, or the indices cannot be
	                // expressed as a single strided selection.
	                if (arr [i] - arr [i - 1] != distance)
	                { // same distance - or no hyperslab
	                    return false;
	                }

	            }
	            // fill in data
	            offset = (ulong)arr [0];
	            count = (ulong)dim.Count;
	            stride = (ulong)distance;
	            block = 1;

	            // can be done by hyperslap!
	            return true;
	        }
		}

        /// <summary>
        /// Get the size of this dataset
        /// </summary>
        /// <returns>Current size of this dataset (in Matlab-Format, row-major)</returns>
        private unsafe ILSize GetSize(out ILSize maxDims)
        {
			int dataset_id = -1;  // create handles for file audataspace
			int dataspace_id = -1;
                        
			try {
				// open the dataset
				dataset_id = H5D.H5Dopen2(File.ID, Path, 0);

				// check for errors
				if (dataset_id < 0) throw new IO.HDF5.Exceptions.H5DopenException(
					string.Format(
                        "Unable to open the dataset at '{0}'. Check name and file!", Path), 
                        dataset_id);

				dataspace_id = H5D.H5Dget_space(dataset_id);

				int rank = H5S.H5Sget_simple_extent_ndims(dataspace_id);
				if (rank < 0) throw new IO.HDF5.Exceptions.H5SgetSimpleExtentNDimsException(
					string.Format("Unable to get the rank for the array: '{0}'", Path), rank); 

				// The buffers are sized by the rank that was just checked, so a negative rank
				// never reaches stackalloc.
				ulong* dims = stackalloc ulong[rank];
				ulong* maxDimulongs = stackalloc ulong[rank];
				H5S.H5Sget_simple_extent_dims(dataspace_id, dims, maxDimulongs);
                int[] idims = new int[rank];
                int[] maxDimints = new int[rank];
				for (int i=0; i < rank; i++)
				{
                    // HDF5 lists dimensions slowest-varying first, while ILSize is column-major.
                    // The order is reversed, so a stored extent of {4,3} is reported as a 3 x 4
                    // array.
                    idims[i] = (int)dims[rank - 1 - i];  // flip dimensions for use with MATLAB file format
					maxDimints[i] = (int)Math.Min(maxDimulongs[rank - 1 - i], (ulong)int.MaxValue); // flip dimensions for use with MATLAB file format
				}

            	// return the result
                ILSize result = ILMathInternal.size(idims);
                maxDims = ILMathInternal.size(maxDimints);
                return result;
			}
			finally
			{
				// close open resources
				if (dataset_id >= 0)
					H5D.H5Dclose(dataset_id);
				if (dataspace_id >= 0)
					H5S.H5Sclose(dataspace_id);
			}
        }

        /// <summary>
        /// 'Compare' the HDF5/HDF property list data type IDs for types of data (type category)
        /// </summary>
        /// <param name="dat1">First type list ID</param>
        /// <param name="dat2">Second type list ID</param>
        /// <returns>True, if dat1 and dat2 are groupped in one class of property list data types. False otherwise.</returns>
        private bool dataTypesClassMatch(int dat1, int dat2)
        {
			H5T.class_t c1 = H5T.H5Tget_class(dat1);
			H5T.class_t c2 = H5T.H5Tget_class(dat2);
			return c1 == c2;
		}

        /// <summary>
        /// Check, if a given range would extend an existing dataset - if there is one
        /// </summary>
        /// <param name="range">The range as given by the user</param>
        private bool mustexpand(ILLeftSideRange range)
        {
            // Expanding is true when the range addresses indices beyond the current extent.
            return range.Expanding;
        }

        #endregion

        #region construction

        /// <summary>
        /// Internal trivial constructor call for contruction of H5DAtaset from the file factory 
        /// </summary>
        /// <param name="file">File where this dataset is to be attached to.</param>
        /// <param name="path">Path (absolute within file) to this dataset</param>
        internal H5Dataset(H5File file, string path)
            : base(file, path)
        { }

        /// <summary>
        /// Create a dataset inside an HDF5 file (lazily)
        /// </summary>
        /// <remarks>H5Dataset's constructors are "lazy loaders": they don't modify the file content but instead keep the data needed until they are inserted into a file. See H5File.Flush()</remarks>
        /// <param name="name">The dataset's name (as it will page appear in the file)</param>
        /// <param name="data">An ILArray to be stored in the dataset</param>
        /// <param name="fillValue">Value to fill the dataset with if not completely populated with data</param>
        /// <param name="compression">The file's compression mode</param>
        /// <param name="compParameter">Compression parameter. Actual range and meaning depend on the choosen compression method. Set to higher values for better compression rate and performance. Use "None" to disable compression for easier debugging or faster write accesses.</param>
        public H5Dataset (string name, ILBaseArray data, object fillValue = null, H5Compression compression = H5Compression.None, uint compParameter = 8)
            : base (null, name)
        {
            using (ILScope.Enter(data))
            {
                // A null or empty array is rejected because its size determines the chunk size for
                // the dataset's whole lifetime.
                if (ILMathInternal.isnull(data) || data.IsEmpty)
                {
                    throw new ArgumentException ("You must provide a reasonable ILNumerics array to the constructor of H5Dataset. Its size will determine the chunk size for the lifetime of the dataset!");
                }
                // The data is kept until the first flush writes it to the file. After that the
                // field is set to null.
                m_data4lazyCreation = data;
                m_compression = compression;
                m_compressionParameter = compParameter;
                m_fillValue = fillValue;
            }
        }

        #endregion

        /// <summary>
        /// Retrieve the HDF5 type of this object
        /// </summary>
        public override H5ObjectTypes H5Type
        {
            get
            {
                // The value is fixed for this class and is used to tell datasets apart from other
                // H5 objects.
                return H5ObjectTypes.Dataset;
            }
        }

        #region IH5Attributable implementation

        public H5AttributeCollection Attributes {
            get {
                // The collection is created on first access and reused afterwards. It is bound to
                // the File and Path current at that time.
                if (m_attributes == null)
                {
                    m_attributes = new H5AttributeCollection(File, Path);
                }
                return m_attributes;
            }
        }

        #endregion
    }
}
