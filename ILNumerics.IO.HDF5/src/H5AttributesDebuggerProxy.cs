/*
 * Lets the debugger show an attribute collection as a flat array of its attributes. RootHidden
 * places them directly under the collection node.
 */
using System.Linq;

using System.Diagnostics;

namespace ILNumerics.IO.HDF5 {
    internal class H5AttributesDebuggerProxy {
        #region constructor
        public H5AttributesDebuggerProxy(H5AttributeCollection attributesCollection) {
            this.m_attributesCollection = attributesCollection;
        }
        #endregion

        #region attributes
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public H5Attribute[] Children {
            get { return m_attributesCollection.ToArray(); }
        }
        #endregion

        #region private implementation
        private H5AttributeCollection m_attributesCollection;
        #endregion
    }    
}
