/*
 * Exposes the attributes of the HDF5 object at `Path` as a live collection, where every read
 * re-queries the file and every write calls the HDF5 layer directly. `getAttributes` lazily yields
 * one `H5Attribute` per name, in ascending name order, and most lookups (`Keys`, `ContainsKey`,
 * both indexers, `Contains`, `CopyTo`) filter that sequence. `NewAttribute` is the single path
 * that creates an attribute in the file. `Remove(string)` is the single path that deletes one. The
 * `Add` overloads either push a deferred creation onto the construction stack or call
 * `NewAttribute` directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ILNumerics.IO.HDF5.Exceptions;

namespace ILNumerics.IO.HDF5 {
    [DebuggerDisplay("Count: {Count,nq}")]
    [DebuggerTypeProxy(typeof(H5AttributesDebuggerProxy))]
    public class H5AttributeCollection : H5Object, ICollection<H5Attribute> {
        internal H5AttributeCollection(H5File file, string path) : base (file, path) {
        }

        public override H5ObjectTypes H5Type { get { return H5ObjectTypes.Attribute; } }

        private ILCreationContext ConstructionStack {
            get { return ((IH5Constructable)this).ConstructionStack; }
        }

        /// <summary>
        /// Creates the attribute in the file, then writes `data` into it through the returned
        /// `H5Attribute`; a duplicate name makes `H5Acreate2` fail and raises `H5DcreateException`.
        /// </summary>
        internal unsafe H5Attribute NewAttribute(string name, ILBaseArray data, Type datatype = null) {
            using (ILScope.Enter(data)) {
                name = name.Trim();
                // Names outside letters, digits and underscore only produce a trace warning;
                // creation still goes ahead with the trimmed name.
                if (!Regex.IsMatch(name, "^[a-zA-Z0-9_]+$"))
                    Trace.WriteLine("Uncommon characters detected in attribute name. While attribute names can consist out of any ASCII character, they should only contain letters, digits and underscores!");
                if (ILMath.isnull(data))
                    throw new ArgumentNullException("Error creating dataset: 'data' argument may not be null! Use ILMath.emtpy<T>() if an empty dataset was intended!");
                if (data.S.NumberOfDimensions > 32)
                    throw new ArgumentException("Error creating dataset: the maximum number of dimensions for datasets is currently limited to 32 by the HDF5 library.");
                int dims = data.S.NumberOfDimensions;
                ulong* dimsA = stackalloc ulong[dims];
                // Dimension lengths are stored in reverse order, so a 2x3 array yields a dataspace
                // of 3 by 2.
                for (int i = 0; i < dims; i++)
                    dimsA[i] = (ulong)data.S[dims - 1 - i];
                int objID = -1, fileSpaceId = -1, dataTypeId = -1, datasetID = -1;
                GCHandle gh = default(GCHandle);
                try {
                    fileSpaceId = Layer_I.H5S.H5Screate_simple(dims, dimsA, null);
                    if (fileSpaceId < 0)
                        throw new H5ScreateSimpleException("Error creating attribute: could not create the dataspace. Check the 'data' parameter!", fileSpaceId);
                    // attr datatype
                    if (datatype == null) {
                        dataTypeId = Layer_I.H5T.getNativeType(data.GetElementType());
                    } else {
                        dataTypeId = Layer_I.H5T.getNativeType(datatype);
                    }
                    objID = Layer_I.H5O.H5Oopen(File.ID, Path, 0);
                    if (objID < 0)
                        throw new ArgumentException("Error opening attribute: the referenced parent object could not be opened: " + Path);
                    datasetID = Layer_I.H5A.H5Acreate2(objID, name, dataTypeId, fileSpaceId, 0, 0);
                    if (datasetID < 0)
                        throw new H5DcreateException("Error creating attribute. Make sure, the name does not exist already within the objects attributes collection!", datasetID);

                    H5Attribute attr = new H5Attribute(File, Path, name);
                    attr.Set(data);
                    return attr;
                } finally {
                    if (gh.IsAllocated)
                        gh.Free();
                    if (fileSpaceId >= 0)
                        Layer_I.H5S.H5Sclose(fileSpaceId);
                    // Only type ids that are not native types are closed here.
                    if (dataTypeId >= 0 && Layer_I.H5T.isNativeType(dataTypeId) == IntBool.False)
                        Layer_I.H5T.H5Tclose(dataTypeId);
                    if (datasetID >= 0) Layer_I.H5A.H5Aclose(datasetID);
                    if (objID >= 0) Layer_I.H5O.H5Oclose(objID);
                }
            }
        }
        /// <summary>
        /// Creation goes onto the construction stack; it runs at once only when the collection is
        /// bound to a file, otherwise it stays pending.
        /// </summary>
        public void Add(H5Attribute item) {
            ConstructionStack.Push(new ILCreationContext.Item() { H5Item = item, 
                CreateFunc = (obj) => { NewAttribute(item.Name, item.Data); } });
            if (File != null)
                ConstructionStack.Construct(File);
        }

        public void Add(string key, H5Attribute item) {
            // The key overwrites the item's own name before the creation is queued.
            item.Name = key;
            ConstructionStack.Push(new ILCreationContext.Item() { H5Item = item, 
                CreateFunc = (obj) => { NewAttribute(item.Name, item.Data); } });
            if (File != null)
                ConstructionStack.Construct(File);
        }

        public bool ContainsKey(string key) {
            return getAttributes().Where(a => a.Name == key).Any();
        }

        public ICollection<string> Keys {
            get { return getAttributes().Select(a => a.Name).ToList(); }
        }

        public bool Remove(string key) {
            int objID = -1, spaceID = -1;
            // A missing key returns false without touching the file.
            if (!ContainsKey(key)) return false;
            try {
                objID = Layer_I.H5O.H5Oopen(File.ID, Path, 0);
                if (objID < 0)
                    throw new ArgumentException("Error opening attribute: the referenced parent object could not be opened: " + Path);
                spaceID = Layer_I.H5A.H5Adelete(objID, key);
                if (spaceID < 0) {
                    throw new ArgumentException(string.Format("Error removing attribute. Make sure, the attribute '{0}' exists within the attributes collection of the object at '{1}'! Also, make sure, the object / attribute is not used by another function!", key, Path));
                }
                // Success is confirmed by querying the file again rather than trusting the delete
                // call.
                return !ContainsKey(key);
            } finally {
                if (objID >= 0)
                    Layer_I.H5O.H5Oclose(objID);
            }
        }

        public H5Attribute this[string key] {
            get {
                // Returns null for an unknown key instead of throwing.
                return ContainsKey(key) ? getAttributes().Where(a => a.Name == key).First() : null;
            }
            set {
                // Replacing means delete then recreate, so the attribute may take the new value's
                // shape and type; assigning null just deletes it.
                if (ContainsKey(key)) Remove(key);
                if (value != null) NewAttribute(key, value.Data);
            }
        }

        public H5Attribute this[int index] {
            get {
                return getAttributes().ElementAt(index);
            }
            set {
                // Unlike the string indexer, this setter keeps the existing attribute and only
                // rewrites its data; null is passed on as null data.
                if (Count <= index)
                    throw new IndexOutOfRangeException();
                H5Attribute attr = getAttributes().ElementAt(index);
                attr.Set(Equals(value, null) ? null : value.Data);
            }
        }

        #region ICollection<H5Attribute> interface implementation

        public void Add(KeyValuePair<string, H5Attribute> item) {
            // An existing equal attribute is rejected; a null value or null data turns the call
            // into a removal of the key.
            if (Contains(item.Value))
                throw new ArgumentException("An attribute with the same key already exists for this object. Specify an unique key!");
            if (item.Value == null || item.Value.Data == null) {
                Remove(item.Key);
                return;
            }
            NewAttribute(item.Key, item.Value.Data);
        }

        public void Clear() {
            int len = Count;
            // Removes from the highest index down, so earlier indices into the name-ordered list
            // stay valid while names disappear.
            while (len-- > 0)
                Remove(this[len].Name);
        }

        public int Count {
            // The attribute count from the object info is an unsigned 64-bit value cast to int.
            get { return (int)CountAttributes(); }
        }

        public bool IsReadOnly { get { return false; } }

        public bool Contains(H5Attribute item) {
            return getAttributes().Where(i => i.Equals(item)).Any();
        }

        public void CopyTo(H5Attribute[] array, int arrayIndex) {
            // Needs room for `Count` items starting at `arrayIndex`; for example a length-4 array
            // with 3 attributes accepts `arrayIndex` 0 or 1.
            if (array == null || array.Length < (arrayIndex + Count))
                throw new IndexOutOfRangeException("The collection of attributes does not fit into the remaining space within the array provided");
            int i = arrayIndex;
            foreach (var a in getAttributes())
                array[i++] = a;
        }

        public bool Remove(H5Attribute item) {
            if (Contains(item)) {
                Remove(item.Name);
                return !Contains(item);
            }
            return false;
        }
        #endregion ICollection<H5Attribute> interface implementation

        #region IEnumerable<H5Attribute> explicit interface implementation
        IEnumerator<H5Attribute> IEnumerable<H5Attribute>.GetEnumerator() {
            return getAttributes().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return ((IEnumerable<H5Attribute>)this).GetEnumerator();
        }
        #endregion IEnumerable<H5Attribute> interface implementation

        #region private helper functions
        /// <summary>
        /// As an iterator, it opens the parent object only on the first `MoveNext`. The `finally`
        /// runs when enumeration ends or the enumerator is disposed. The count is fixed before
        /// iteration, so concurrent changes are not seen.
        /// </summary>
        private IEnumerable<H5Attribute> getAttributes() {
            int len = (int)CountAttributes();
            int objID = -1;
            try {
                objID = Layer_I.H5O.H5Oopen(File.ID, Path, 0);
                if (objID < 0) {
                    throw new InvalidOperationException("The object could not be opened! Check the file and object name: " + Path);
                }
                for (var i = 0; i < len; i++) {
                    // Names are read by position in an ascending name index, so index 0 is the
                    // alphabetically first attribute.
                    string name = Layer_I.H5A.getNameByIndex(File.ID, Path, Layer_I.H5.index_t.H5_INDEX_NAME, Layer_I.H5.iter_order_t.H5_ITER_INC, (ulong)i);
                    yield return new H5Attribute(File, Path, name);
                }
            } finally {
                if (objID > 0)
                    Layer_I.H5O.H5Oclose(objID);
            }
        }

        private ulong CountAttributes() {
            int objID = -1;
            Layer_I.H5O.info_t obj_info = new Layer_I.H5O.info_t();
            // Reads the parent's object info by path; a negative result throws instead of
            // returning zero.
            objID = Layer_I.H5O.H5Oget_info_by_name(File.ID, Path, ref obj_info);
            if (objID < 0) {
                throw new InvalidOperationException("The objects info could not get retrieved! Check the file and object name: " + Path);
            }
            return obj_info.num_attrs;
        }

        
        #endregion private helper functions
    }
}
