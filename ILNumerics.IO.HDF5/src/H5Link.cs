using System;
using System.Diagnostics;
using ILNumerics.Core;

namespace ILNumerics.IO.HDF5 {
    /// <summary>
    /// Debugger shows name, link type without quotes, and target path, e.g. "/a/b Hardlink -&gt;
    /// /c/d".
    /// </summary>
    [DebuggerDisplay("{Name} {LinkType,nq} -> {Target}")]
    public class H5Link : H5Object {

        #region construction

        /// <summary>
        /// Object construction: To be used in H5File objects only
        /// </summary>
        /// <param name="file"></param>
        /// <param name="path"></param>
        internal H5Link(H5File file, string path)
            : base(file, path) { }

        /// <summary>
        /// construct a new link with name and target provided.
        /// </summary>
        /// <param name="name">The fully qualified path and filename of the new link</param>
        /// <param name="target">The fuully qualified path to the target object</param>
        /// <param name="type">Type of the link.</param>
        public H5Link(string name, string target, H5LinkType type = H5LinkType.Hardlink)
            : base(null, name) 
        {
            // Public constructors pass a null file to the base, so the link is not attached to any
            // file until it is added to one.
            LinkType = type;
            // The target is stored as given; it is not checked to exist.
            Target = target;
        }

        /// <summary>
        /// construct a new link with name and target provided.
        /// </summary>
        /// <param name="name">The fully qualified path and filename of the new link</param>
        /// <param name="target">The fuully qualified path to the target object</param>
        /// <param name="type">Type of link.</param>
        public H5Link(string name, H5Object target, H5LinkType type = H5LinkType.Hardlink)
            : base(null, name) 
        {
            LinkType = type;
            // Only the target's path is kept, not the object itself, so the link stays valid as a
            // path reference; a null target throws here.
            Target = target.Path;
        }

        #endregion

        #region public Properties

        /// <summary>
        /// Get the type of link
        /// </summary>
        public H5LinkType LinkType { get; internal set; }

        /// <summary>
        /// Gets the target path or file name
        /// </summary>
        public string Target { get; internal set; }

        /// <summary>
        /// Returns the object type Link
        /// </summary>
        public override H5ObjectTypes H5Type { get { return H5ObjectTypes.Link; } }

        #endregion
    }
}
