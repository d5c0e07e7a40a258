/*
 * Provides the shared `ICollection` behaviour for HDF5 containers whose members are objects of
 * type `T` linked below `Path`. Nothing is cached: each enumeration, count or membership test
 * calls `getObjects`, which reads the group's link count, resolves every link name to an
 * `H5Object` and keeps those of the requested type, keyed by full path. Adding merges the item's
 * pending construction stack into this one and rebases the item's path. Removing goes through
 * `File.Remove` with the member's path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ILNumerics.IO.HDF5.Exceptions;

namespace ILNumerics.IO.HDF5 {
    public abstract class H5Collection<T> : H5Object, ICollection<T> where T : H5Object {

        #region constructors
        internal H5Collection(H5File file, string path) : base(file, path) { }
        #endregion constructors

        #region public interface implementation

        #region explicit interfcae implementation
        System.Collections.Generic.IEnumerator<T> IEnumerable<T>.GetEnumerator() {

            IDictionary<string, T> dynList = getObjects<T>();
            foreach (KeyValuePair<string, T> list_Entry in dynList)
                yield return list_Entry.Value;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return ((IEnumerable<T>)this).GetEnumerator();
        }
        #endregion explicit interfcae implementation

        /// <summary>
        /// Concat the given H5Group's content to the dataset's path
        /// </summary>
        public virtual void Add(T item) {
            ((IH5Constructable)this).ConstructionStack.TakeFrom(((IH5Constructable)item).ConstructionStack, Path);
            // An item without a path keeps it null; otherwise its path becomes relative to this
            // collection.
            if (item.Path != null)
                item.Path = Helper.CombinePath(Path, item.Path);
        }

        public void Clear() {
            // Members are copied to an array before deleting, because removing links while walking
            // the group would shift the link indices.
            T[] objs = getObjects<T>().Values.ToArray();
            foreach (var o in objs)
                try {
                    this.File.Remove(o.Path);
                } catch (ArgumentException) {
                    Trace.WriteLine(string.Format("Error removing object: {0}, continueing with next object...", o.Path));
                }
        }

        public bool Contains(T item) {
            return getObjects<T>().Values.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            if (Equals(array, null))
                throw new ArgumentNullException();
            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException();
            T[] objs = getObjects<T>().Values.ToArray();
            // The members must fit from `arrayIndex` on; for example a length-5 array with 3
            // members allows `arrayIndex` up to 2.
            if (arrayIndex > array.Length - objs.Length)
                throw new ArgumentException();
            Array.Copy(objs, 0, array, arrayIndex, objs.Length);
        }

        public int Count {
            // Each call walks the whole group.
            get { IDictionary<string, T> objs = getObjects<T>(); return objs.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public bool Remove(T item) {
            if (!Contains(item)) return false;
            this.File.Remove(item.Path);
            return !Contains(item);
        }
        #endregion public interface implementation

        #region private helper functions
        /// <summary>
        /// Options are recursion into subgroups, including attributes, a case-insensitive name
        /// filter and a predicate. The caller receives a fresh copy of the collected dictionary.
        /// </summary>
        protected IDictionary<string, ObjT> getObjects<ObjT>(bool walkrecursively = false, bool includeAttributes = false,
            string key = null, Predicate<ObjT> predicate = null) where ObjT : H5Object {
            Dictionary<string, ObjT> dict = new Dictionary<string, ObjT>();
            getObjectsInternal<ObjT>(dict, walkrecursively, includeAttributes, key, predicate);
            return new Dictionary<string, ObjT>(dict);
        }

        private void getObjectsInternal<ObjT>(Dictionary<string, ObjT> dict, bool walkrecursively,
                bool includeAttributes = false, string key = null, Predicate<ObjT> predicate = null) 
                where ObjT : H5Object {
            Layer_I.H5G.info_t info = new Layer_I.H5G.info_t();
            int objID = Layer_I.H5G.H5Gget_info_by_name(this.File.ID, this.Path, ref info);
            if (objID < 0)
                throw new H5GgetInfoByNameException(string.Format("unable to retrieve info on '{0}'", this.Path), objID);
            // Links are visited by position in ascending name order.
            for (ulong i = 0; i < info.nlinks; i++) {
                string name = Layer_I.H5L.getNameByIndex(this.File.ID, this.Path, Layer_I.H5.index_t.H5_INDEX_NAME, Layer_I.H5.iter_order_t.H5_ITER_INC, i);
                string path = Helper.CombinePath(this.Path, name);
                H5Object obj = Helper.GetObject(this.File, path);
                if (obj is ObjT) {
                    if (predicate == null || predicate(obj as ObjT)) { 
                        // A null or empty key admits every object; otherwise the name must contain
                        // the key case-insensitively, so "Data" matches "mydataset".
                        if (key == null || string.IsNullOrEmpty(key.ToString()) || 
                            (obj != null && obj.Name != null && obj.Name.ToString().ToLower().Contains(key.ToString().ToLower())))
                            dict.Add(obj.Path, obj as ObjT);
                    }
                }
                // Attributes are gathered only when the requested type is `H5Attribute`, keyed as
                // path plus "/@" plus name; a repeated key makes `Dictionary.Add` throw.
                if (includeAttributes && obj is IH5Attributable && typeof(ObjT) == typeof(H5Attribute)) {
                    foreach (var attr in (obj as IH5Attributable).Attributes) {
                        dict.Add(attr.Path + "/@" + attr.Name, attr as ObjT);
                    }
                }
                if (obj is H5Group && walkrecursively)
                    (obj as H5Group).getObjectsInternal<ObjT>(dict, true, includeAttributes, key, predicate);    
            }
        }
        #endregion private helper functions
    }
}
