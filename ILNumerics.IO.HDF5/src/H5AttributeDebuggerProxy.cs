/*
 * Gives the debugger a text preview of an attribute's values. The property reads the attribute as
 * double, keeps at most its top-left 100 by 100 block, and splits the printed form into non-empty
 * lines. An empty attribute, or any failure while reading, yields a single explanatory string
 * instead.
 */
using System;
using System.Linq;

using System.Diagnostics;
using ILNumerics;


namespace ILNumerics.IO.HDF5 {
    internal class H5AttributeDebuggerProxy {
        #region constructor
        private H5AttributeDebuggerProxy(H5Attribute ds) {
            m_attribute = ds;
        }
        #endregion


        #region attributes
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public System.Array Peek100X100Double {
            get { return print(); }
        }

        /// <summary>
        /// Each upper bound is Math.Min(99, length - 1). For example, a 3x250 attribute yields rows
        /// 0..2 and columns 0..99.
        /// </summary>
        private Array print() {
            try {
                using (ILScope.Enter()) {
                    ILSize sz = m_attribute.Size;
                    if (sz.NumberOfElements == 0)
                        return new string[] { "(empty array)" };
                    // take the minium - doesn't necessarily must be 100x100
                    // we just have to be sure, since attributes of other types will throw an exception
                    ILArray<double> chunk = m_attribute.Get<double>()[
                        ILMathInternal.r(0.0, (double)Math.Min(99, sz[0] - 1)),
                        ILMathInternal.r(0.0, (double)Math.Min(99, sz[1] - 1))];
                    return chunk.ToString().Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);                
                }
            } catch (Exception ) {
                return new string[] { "(unknown element data type)" };
            }
        }
        #endregion

        #region private implementation
        private H5Attribute m_attribute;
        #endregion
    }
}
