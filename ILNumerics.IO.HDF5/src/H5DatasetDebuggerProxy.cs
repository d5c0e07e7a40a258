/*
 * Debugger view of a dataset that shows its attribute collection and a text preview of its values,
 * both collapsed. The preview reads at most the first 100 rows and columns as double through the
 * dataset's ranged Get, and returns the printed block as non-empty lines.
 */
using System;
using System.Linq;

using System.Diagnostics;
using ILNumerics;


namespace ILNumerics.IO.HDF5 {
    internal class H5DatasetDebuggerProxy {
        #region constructor
        private H5DatasetDebuggerProxy(H5Dataset ds) {
            m_dataset = ds;
        }
        #endregion

        #region attributes
        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        public H5AttributeCollection Attributes {
            get { return m_dataset.Attributes; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        public System.Array Peek100X100Double {
            get { return print(); }
        }

        private Array print() {
            try {
                using (ILScope.Enter()) {
                    ILSize sz = m_dataset.Size;
                    // Returning early here avoids a range from 0 to -1, which Math.Min(99, 0 - 1)
                    // would produce for a zero-length dimension.
                    if (sz.NumberOfElements == 0)
                        return new string[] { "(empty array)" };
                    // take the minium - doesn't necessarily must be 100x100
                    // we just have to be sure, since datasets of other types will throw an exception
                    ILArray<double> chunk = m_dataset.Get<double>(
                        ILMathInternal.r(0.0, (double)Math.Min(99, sz[0] - 1)),
                        ILMathInternal.r(0.0, (double)Math.Min(99, sz[1] - 1)));
                    return chunk.ToString().Split(new char[] { '\n', '\r' },StringSplitOptions.RemoveEmptyEntries);                
                }
            } catch (Exception ) {
                // Every exception raised while reading or printing ends in this one-line
                // placeholder rather than reaching the debugger.
                return new string[] { "(unknown element data type)" };
            }
        }
        #endregion

        #region private implementation
        private H5Dataset m_dataset;
        #endregion
    }
}
