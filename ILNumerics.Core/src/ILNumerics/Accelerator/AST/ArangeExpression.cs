using System;
using System.Collections.ObjectModel;
using System.IO;

namespace ILNumerics.Accelerator.AST {

    /// <summary>
    /// Replaced with a run-time computed value during source code creation.
    /// </summary>
    public class ArangeExpression : CompoundExpression {
        
        /// <summary>
        /// Gets or sets the index of the axis which is arranged along.
        /// </summary>
        /// <value>The axis.</value>
        public int? Axis { get; set; }

        /// <summary>
        /// Gets or sets the index value to consider while composing the kernel header.
        /// </summary>
        /// <value>The index value to consider during the kernel header generation.</value>
        public int ReductionLevel { get; set; }



        public ArangeExpression(int? axis, int reductionLevel, params CodeExpression[] expressions) : base(null, expressions) {
            this.Axis = axis;
            this.ReductionLevel = reductionLevel;
        }

        protected ArangeExpression() { }

        internal override void FromBytes(BinaryReader bytes) {
            base.FromBytes(bytes);
            Axis = bytes.ReadInt32();
            // int.MinValue stands for a null axis; a real axis of int.MinValue would read back as
            // null.
            if ((int)Axis == int.MinValue)
                Axis = null;
            ReductionLevel = bytes.ReadInt32();
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)  {
            base.ToBytes(bytes, ref pos);
            // Must mirror FromBytes: Axis then ReductionLevel, four bytes each, counted into pos.
            bytes.Write(Axis ?? int.MinValue);
            pos += 4;
            bytes.Write(ReductionLevel);
            pos += 4;
        }

        public override string ToString()  {
            string retVal = "";
            var dim = AxisInfoExpression.ComputeDataDimension(Axis, Kernel);
            var vExp = GetUnrollExpression(dim);
            var uExp = GetVectorExpression(dim);
            // The vector part fills the first slot and the unroll part the second; with both off
            // this renders "(0 * {1} + 0)".
            retVal = "(" + vExp + " * {1} + " + uExp + ")";
            return retVal;
        }

        protected string GetUnrollExpression(int axisDataDimension) {
            var dims = Kernel.DataDimensions;
            // Only emits its placeholder when unrolling is on and the unroll dim maps to the same
            // data dimension as the axis.
            if (!Kernel.Unrolling || dims[(int)Kernel.UnrollDim.Index] != axisDataDimension)
                return "0";
            // Doubled braces survive one string.Format pass as "{0}", so the value is filled one
            // level further up.
            return "{{0}}";
        }
        protected string GetVectorExpression(int axisDataDimension) {
            ReadOnlyCollection<long> dims = Kernel.DataDimensions;
            if (!Kernel.Vectorizing || dims[(int)Kernel.VectorDim.Index]!= axisDataDimension )
                return "0";
            return "{0}";
        }


    }

}
