using System;
using System.Collections.Generic;
using System.Linq;

namespace ILNumerics.IO.HDF5
{
    /// <summary>
    /// A LIFO queue of pending objects and their creation actions, replayed into a file later.
    /// </summary>
    internal class ILCreationContext : Stack<ILCreationContext.Item>
    {
        /// <summary>
        /// Defines the <see cref="Item"/> structure type
        /// </summary>
        public struct Item
        {
            /// <summary>
            /// the H5object
            /// </summary>
            public H5Object H5Item;
            /// <summary>
            /// the instantiation function
            /// </summary>
            public Action<H5Object> CreateFunc;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ILCreationContext"/> class.
        /// </summary>
        internal ILCreationContext()
        {
        }

        /// <summary>
        /// Constructs the ILTree to the specified file.
        /// </summary>
        /// <param name="file">The file.</param>
        public void Construct(H5File file)
        {
            // Items are created last-pushed-first. The file is assigned before each action runs,
            // and the stack is left empty.
            while (Count > 0)
            {
                var curr = Pop();
                curr.H5Item.File = file;
                curr.CreateFunc(curr.H5Item);
            }
        }

        /// <summary>
        /// Appends the contents of <paramref name="item2add"/> while prepending <paramref name="basePath"/> to the paths.
        /// </summary>
        /// <param name="item2add">The item2add.</param>
        /// <param name="basePath">The base path.</param>
        public void TakeFrom(ILCreationContext item2add, string basePath)
        {
            // Stack enumeration runs from top to bottom. Reversing it and pushing keeps the
            // source's order, with its top item on top here.
            foreach (var curr in item2add.Reverse())
            {
                // Rewrites the path on the shared H5Object, so the source context sees the new
                // path too.
                curr.H5Item.Path = Helper.CombinePath(basePath, curr.H5Item.Path);
                this.Push(curr);
            }
        }
    }

}
