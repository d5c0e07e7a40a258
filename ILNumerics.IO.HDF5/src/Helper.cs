using ILNumerics.IO.HDF5.Layer_I;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace ILNumerics.IO.HDF5
{
    /// <summary>
    /// Debugger view for a group that shows its attributes and only its direct children, without
    /// walking the whole tree.
    /// </summary>
    public class H5GroupDebuggerProxy
    {
        private H5Group Root { get; set; }

        public H5GroupDebuggerProxy(H5Group group)
        {
            this.Root = group;
            
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        public H5AttributeCollection Attributes
        {
            get
            {
                return Root.Attributes;
            }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        [DebuggerDisplay("Count: {Root.Count,nq}")]
        public H5Object[] Children
        {
            get
            {
                // Non-recursive, so expanding a node in the debugger lists only the immediate
                // links of that group.
                var all = Helper.Find<H5Object>(Root, recursive: false);
                return all.ToArray();
            }
        }

    }

    /// <summary>
    /// helper definitions and facilities
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Runs once per AppDomain, on first use of Helper, so the native library is opened before
        /// any path or search call. A failed open is only traced and never thrown.
        /// </summary>
        static Helper()
        {
            // initialize the HDF5 library
            int status = H5.H5open();
            if (status < 0)
            {
                Trace.WriteLine("Error initializing HDF5 library: " + status);
            }

            // Retrieve the HDF5 version
            uint major = 0, minor = 0, release = 0;
            if (H5.H5get_libversion(ref major, ref minor, ref release) < 0)
                Trace.WriteLine("Unable to retrieve the version of the HDF5 library.");
            else
                Trace.WriteLine(string.Format("Detected HDF5 version: {0}.{1}.{2}", major, minor, release));

            try
            {
                // The library is closed at process exit. Errors there are swallowed because
                // nothing can recover from them during shutdown.
                AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
                {
                    try
                    {
                        // close the libray - see: http://hdf-forum.184993.n3.nabble.com/weird-exception-td4026294.html
                        H5.H5close();
                    }
                    catch
                    {
                        // ignore all errors on close
                    }

                };
            }
            catch
            {
                // not critical, just continue.
            }
        }

        /// <summary>
        /// Combines the given two paths into a new path
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="path2">The path2.</param>
        public static string CombinePath(string path, string path2)
        {
            // An absolute second path replaces the base. For example, "/a" and "/b" give "/b".
            if (path2.StartsWith("/"))
            {
                // no basepath possible: path2 is absolute
                return path2.Trim();
            }
            // Duplicate separators are collapsed at the joint. For example, "/a/" and "b" give
            // "/a/b".
            path = path.TrimEnd(new char[] { '/' });
            path2 = path2.TrimStart(new char[] { '/' });
            return string.Format("{0}/{1}", path, path2);
        }


        /// <summary>
        /// Combines the path attribute.
        /// </summary>
        /// <param name="basePath">The file or group on which this attribute is attached.</param>
        /// <param name="name">The name of the attribute.</param>
        private static string CombinePathAttribute(string basePath, string name)
        {
            // For example, "/g" and "x" give "/g/@x". A name that is empty after trimming throws.
            basePath = basePath.Trim();
            name = name.Trim();
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Attribute names cannot be empty!");
            if (!basePath.EndsWith("/"))
                basePath += "/";
            return basePath + "@" + name;
        }


        /// <summary>
        /// Gets the attribute name from attribute path.
        /// </summary>
        /// <param name="path">The path.</param>
        public static string GetNameFromAttributePath(string path)
        {
            path = path.Trim();
            string[] parts = path.Split(new char[] { '/' });
            string attrName = parts[parts.Length - 1].Trim();
            // Drops the first character of the last segment, the '@' marker. For example, "/g/@x"
            // gives "x". An empty last segment makes Substring throw.
            attrName = attrName.Substring(1);
            return attrName;
        }
        /// <summary>
        /// Gets the base path from attribute path.
        /// </summary>
        /// <param name="Path">The path.</param>
        public static string GetGroupFromAttributePath(string Path)
        {
            string attrName = GetNameFromAttributePath(Path);
            return Path.Substring(0, Path.Length - attrName.Length - 1);
        }

        /// <summary>
        /// Finds objects of specified type in the given group and all its descendants (if <paramref name="recursive"/> is set).
        /// </summary>
        /// <typeparam name="TObjT">Significant class type of searched objects</typeparam>
        /// <param name="root">Set to the group, the search will start in.  If set to <c>null</c>, the file's root group will be processed.</param>
        /// <param name="key">An optional search key.  If set to <c>null</c>, all objects will be returned.  Only objects having a <see cref="H5Object.Name"/> containing
        /// the given key (case insensitive) will be returned.</param>
        /// <param name="recursive">Set to <c>true</c> (default), the search will proceed in all child and grandchild groups.  Set to <c>false</c> to explore only the root and its direct children for matches. </param>
        /// <param name="includeAttributes">Set to <c>false</c> (default), only H5Object objects will be returned.  Set to <c>true</c> to seacrhc all attached
        /// attributes as well.</param>
        /// <param name="predicate">An optional predicate.  Only object for which <paramref name="predicate"/> returns <c>true</c> will be returned.  Set to <c>null</c> (default) to return all objects.</param>
        /// <returns>An IEnumerable containing the matched objects.  Use <c>ToArray()</c> to obtain a linear array
        /// containing all matches, e.g.</returns>
        public static IEnumerable<TObjT> Find<TObjT>(this H5Group root, string key = null, bool recursive = true, bool includeAttributes = false, Predicate<TObjT> predicate = null) where TObjT : H5Object
        {
            // check for the group in the given path
            while (key != null && key.Contains(@"/"))
            {
                // recur on the group tagged by key
                string keyTmp = H5Group.getObjectNameFromPath(key);
                // A key containing '/' is split into a group part and a name part. The search
                // moves to that group, relative to the current root, and yields nothing if it does
                // not exist.
                H5Group subRoot = root.File.Get<H5Group>(CombinePath(root.Path, H5Group.getGroupNameFromPath(key)));
                if (subRoot == null)
                {
                    yield break;
                }
                root = subRoot;
                key = keyTmp;
                // Once a path was given, only the direct children of the addressed group are
                // searched.
                recursive = false;
            }
            // breadth search through the tree
            Queue<H5Group> itemsToScan = new Queue<H5Group>();
            // Group identities already queued. Hard links can reach one group by several paths,
            // and this stops cycles and repeated scans.
            HashSet<ulong> idsScanned = new HashSet<ulong>();      // repeating early exit
            itemsToScan.Enqueue(root); // initialize the Queue
            // The root is marked as visited but is never itself tested as a match. Only its links
            // are tested.
            idsScanned.Add(root.GetH5ID());
            while (itemsToScan.Count > 0)
            {
                H5Group container = itemsToScan.Dequeue();
                H5G.info_t containerInfo = new H5G.info_t();
                // The link count is read by path each time the group is dequeued. A failure throws
                // during enumeration and ends the search.
                int result = H5G.H5Gget_info_by_name(container.File.ID, container.Path, ref containerInfo, 0);
                if (result < 0)
                {
                    throw new Exceptions.H5GgetInfoByNameException(string.Format("Unable to retrieve info on '{0}'", container.Path), result);
                }
                
                for (ulong currentLinkIdx = 0;
                     currentLinkIdx < containerInfo.nlinks;
                     currentLinkIdx++)
                {
                    // Links are visited by ascending name within each group, and the queue makes
                    // the overall order breadth-first.
                    string linkName = H5L.getNameByIndex(container.File.ID, container.Path, H5.index_t.H5_INDEX_NAME, H5.iter_order_t.H5_ITER_INC, currentLinkIdx, 0);
                    string currRefPath = Helper.CombinePath(container.Path, linkName);

                    H5Object curr = container.File.Get<H5Object>(currRefPath);

                    // Groups are queued only when recursive is set. Otherwise the scan stops after
                    // the first group.
                    if (recursive && curr is H5Group)
                    {
                        // every object is added to the scan queue.  Do not recur
                        // into the same group twice!
                        ulong currID = (curr as H5Group).GetH5ID();
                        // A group reached through a second link is skipped entirely here,
                        // including its match test and its attributes.
                        if (idsScanned.Contains(currID))
                        {
                            // this group has been visited already.
                            continue;
                        }
                            idsScanned.Add(currID);
                        itemsToScan.Enqueue(curr as H5Group);
                    }
                    // Attributes are yielded after their owner, and only when includeAttributes is
                    // set.
                    if (CheckMatch<TObjT>(key, predicate, curr))
                    {
                        yield return curr as TObjT;
                    }
                    if (includeAttributes && curr is IH5Attributable)
                    {
                        // extend list by attributes: 
                        foreach (var att in (curr as IH5Attributable).Attributes.Where(att => CheckMatch<TObjT>(key, predicate, att)))
                        {
                            yield return att as TObjT;
                        }
                    }
                }
            }
        }

        private static bool CheckMatch<TObjT>(string key, Predicate<TObjT> predicate, H5Object obj)
            where TObjT : H5Object
        {
            // Filters are checked in order: type, then predicate, then name. A null or empty key
            // matches any name. Otherwise the name must contain the key, ignoring case.
            if (obj is TObjT)
            {
                if (predicate == null || predicate(obj as TObjT))
                {
                    return (key == null ||
                        string.IsNullOrEmpty(key) ||
                        (obj.Name != null && obj.Name.ToLower().Contains(key.ToLower())));
                }
            }
            return false;
        }        
        /// <summary>
        /// first item matching specified criteria, if any
        /// </summary>
        public static ObjT First<ObjT>(this H5Group root, string key = null, bool recursive = true, bool includeAttributes = false, Predicate<ObjT> predicate = null)
            where ObjT : H5Object
        {
            IEnumerable<ObjT> res = Find<ObjT>(root, key, recursive, includeAttributes, predicate);
            // Stops the lazy search after the first hit, so the rest of the tree is never scanned.
            foreach (var item in res)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Gets the native HDF5 object identifier.
        /// </summary>
        /// <param name="obj">The object (may not be null and needs to be not disposed).</param>
        public static ulong GetH5ID(this H5Object obj)
        {
            if(obj == null || string.IsNullOrEmpty(obj.Path) || obj.File == null)
            {
                throw new ArgumentException("The object is not valid or it has been disposed already. In order to obtain a valid object ID, make sure, the object is properly attached to an existing HDF5 file!");
            }
            // An address of zero is treated as not yet known, so the object is looked up again by
            // path.
            if (obj.Address != default(ulong)) return obj.Address;
            H5Object o = GetObject(obj.File, obj.Path);
            if ( o != null)
            {
                return o.Address;
            }            
            // Also reached when the path names a link or an unknown type, because those objects
            // carry no address.
            return 0;
        }
        /// <summary>
        /// Gets the object associated to an ID.
        /// </summary>
        /// <param name="file">The file.  Needs to be not null.</param>
        /// <param name="absPath">The abs path.</param>
        public static H5Object GetObject(H5File file, string absPath)
        {
            H5O.info_t objInfo = new H5O.info_t();

            int err = H5O.H5Oget_info_by_name(file.ID, absPath, ref objInfo, 0);
            if (err < 0)
            {
                // If the object cannot be opened, the path may still be a dangling soft link or an
                // external link. Those are returned as H5Link with their stored value as the
                // target.
                var linkType = H5L.getType(file.ID, absPath, 0);
                if (linkType == H5L.type_t.H5L_TYPE_SOFT ||
                    linkType == H5L.type_t.H5L_TYPE_EXTERNAL)
                {
                    var val = H5L.getSoftlinkValue(file.ID, absPath, 0);
                    return new H5Link(file, absPath) { LinkType = linkType == H5L.type_t.H5L_TYPE_SOFT ? H5LinkType.Soft : H5LinkType.External, Target = val };
                }
                return null;
            }

            H5Object myObj = null;
            switch (objInfo.type)
            {
                case H5O.type_t.H5O_TYPE_GROUP:
                    myObj = new H5Group(file, absPath);
                    break;

                case H5O.type_t.H5O_TYPE_DATASET:
                    myObj = new H5Dataset(file, absPath);
                    break;

                case H5O.type_t.H5O_TYPE_NAMED_DATATYPE:
                    myObj = new H5Datatype(file, absPath);
                    break;

                // Unknown and other object types give null.
                case H5O.type_t.H5O_TYPE_UNKNOWN:
                    break;

                default:
                    break;
            }
            if (myObj != null)
                myObj.Address = objInfo.addr;

            return myObj;
        }

    }
}
