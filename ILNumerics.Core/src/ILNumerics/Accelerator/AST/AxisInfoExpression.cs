/*
 * Writes a data dimension index into kernel source, computed from a stored axis and the kernel's
 * execution context only when the text is produced. The axis survives serialization, with
 * int.MinValue written for no axis.
 */
using System.IO;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Replaced with a run-time computed axis index during source code creation.
    /// </summary>
    public class AxisInfoExpression : CodeExpression {
        protected int? m_axis;

        public override string ToString() {
            return ComputeDataDimension(m_axis, Kernel).ToString();
        }

        /// <summary>
        /// Under ILNumericsV4 style a missing or negative axis maps to 0 and a non-negative axis to
        /// itself; otherwise null and non-negative axes map to NDims - 1 and a negative axis counts
        /// back from there, e.g. NDims 3 and axis -1 give 1.
        /// </summary>
        public static int ComputeDataDimension(int? axis, DynamicKernel kernel)  {
            int retVal;
            var ndims = (int)kernel.Context.NDims;
            if(!axis.HasValue) {
                if (kernel.Context.ArrayStyle == ArrayStyles.ILNumericsV4)
                    retVal = 0;
                else
                    retVal = ndims - 1;
            } else if(axis < 0) {
                if (kernel.Context.ArrayStyle == ArrayStyles.ILNumericsV4) {
                    retVal = 0;
                } else {
                    retVal = ndims + (int)axis - 1;
                }
            } else {
                if (kernel.Context.ArrayStyle == ArrayStyles.ILNumericsV4) {
                    retVal = (int)axis;
                } else {
                    retVal = ndims - 1;
                }
            }
            return retVal;
        }

        protected AxisInfoExpression() { }

        public AxisInfoExpression(int? axis) {
            this.m_axis = axis;
        }

        internal override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader);
            var axis = (int)reader.ReadInt32();
            // An axis stored as int.MinValue therefore reads back as null.
            this.m_axis = (axis == int.MinValue) ? null : (int?)axis;
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            bytes.Write(m_axis ?? int.MinValue);
            pos += 4;
        }
    }
}
