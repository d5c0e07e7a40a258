/*
 * Extends the arange index expression with four caller-supplied code strings that replace the
 * generic unroll and vector terms when the kernel's unroll or vector dimension is working
 * dimension 0. The strings are serialized after the base fields, and text generation falls back to
 * the base form for any nonzero reduction level.
 */
using System;
using System.IO;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Replaced with a run-time computed value during source code creation.
    /// </summary>
    public class ArangeExpression0 : ArangeExpression {

        public string VExpression0 { get; set; }

        public string VExpression1 { get; set; }

        public string UExpression0 { get; set; }

        public string UExpression1 { get; set; }



        /// <summary>
        /// Always passes reduction level 0 to the base, so ToString takes the specialised path
        /// unless ReductionLevel is later set or read back as nonzero.
        /// </summary>
        public ArangeExpression0(string vExp0, string vExp1, string uExp0, string uExp1, int? axis, params CodeExpression[] expressions) : base(axis, 0, expressions) {
            this.VExpression0 = vExp0;
            this.VExpression1 = vExp1;
            this.UExpression0 = uExp0;
            this.UExpression1 = uExp1;
        }

        internal override void FromBytes(BinaryReader bytes) {
            base.FromBytes(bytes);
            VExpression0 = ReadString(bytes);
            VExpression1 = ReadString(bytes);
            UExpression0 = ReadString(bytes);
            UExpression1 = ReadString(bytes);
        }
        /// <summary>
        /// Each string is written as a length-prefixed UTF-16 block after the base fields;
        /// FromBytes reads them back in this same order.
        /// </summary>
        internal override void ToBytes(BinaryWriter bytes, ref int pos)  {
            base.ToBytes(bytes, ref pos);
            WriteString(bytes, VExpression0, ref pos);
            WriteString(bytes, VExpression1, ref pos);
            WriteString(bytes, UExpression0, ref pos);
            WriteString(bytes, UExpression1, ref pos);
        }

        protected ArangeExpression0() { }

        public override string ToString() {
            if (ReductionLevel != 0) {
                return base.ToString();
            }
            var dim = AxisInfoExpression.ComputeDataDimension(Axis, Kernel);
            // With unroll index 0 UExpression0 is used as is; otherwise, with unrolling off,
            // GetUnrollExpression gives "0", so VExpression1 = "v1" yields "0 * (v1)".
            var vExp0 = Kernel.UnrollDim.Index == 0 ? UExpression0 : GetUnrollExpression(dim) + " * (" + VExpression1 + ")";
            var vExp1 = "(" + VExpression1 + ")";
            var uExp = Kernel.VectorDim.Index == 0 ? VExpression0: GetVectorExpression(dim) + " * " + vExp1;
            return "({{0}} * " + vExp0 + " + " + uExp + ")";
        }
    }
}
