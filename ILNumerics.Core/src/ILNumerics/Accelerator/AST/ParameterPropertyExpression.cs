using ILNumerics.Core;
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Refers to a property of kernel parameter Parameter, such as a stride, at reduction dimension
    /// RedDimensionIndex relative to node BaseNodeID.
    /// </summary>
    public class ParameterPropertyExpression : CodeExpression
    {
        private const string NDIMS = "ndims";
        private const string STR = "str";
        private int BaseNodeID;

        protected int Parameter { get; set; }
        protected ParameterPropertyKinds Kind { get; set; }
        protected int RedDimensionIndex { get; set; }

        public ParameterPropertyExpression(int parameterIndex, ParameterPropertyKinds kind, int reddimensionIndex, int baseNodeID) :
            base("", false)
        {
            Parameter = parameterIndex;
            Kind = kind;
            RedDimensionIndex = reddimensionIndex;
            BaseNodeID = baseNodeID;
        }

        protected ParameterPropertyExpression() { }

        /// <summary>
        /// The property for the kernel's context: the number of dimensions (<see cref="Core.Segments.ExecutionContext.NDims"/>),
        /// the offset of the parameter's first element (read from the size descriptor of the parameter in the
        /// context, or else from its BSD in the kernel), or the name of its stride along the vector (-1) or unroll
        /// (-2) dimension.
        /// </summary>
        public override unsafe string ToString()
        {
            string prefix = "v" + BaseNodeID;
            switch (Kind)
            {
                case ParameterPropertyKinds.Dims:
                    return Kernel?.Context != null ? Kernel.Context.NDims.ToString() : NDIMS;
                case ParameterPropertyKinds.Data:
                    var bsds = Kernel?.Context?.BSDs;
                    if (bsds != null && bsds[Parameter + 1] != null)
                        return bsds[Parameter + 1][2].ToString();
                    return "bsd" + prefix + "[2]";
                default:
                    uint dim = RedDimensionIndex == -2 ? Kernel.UnrollDim.Index : Kernel.VectorDim.Index;
                    return prefix + STR + dim;
            }
        }

        internal override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            Parameter = reader.ReadInt32();
            Kind = (ParameterPropertyKinds)reader.ReadInt32();
            RedDimensionIndex = reader.ReadInt32();
            BaseNodeID = reader.ReadInt32();
        }

        /// <summary>
        /// Four Int32 values follow the base fields. FromBytes reads them back in the same order.
        /// </summary>
        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            bytes.Write(Parameter); pos += 4;
            bytes.Write((int)Kind); pos += 4;
            bytes.Write(RedDimensionIndex); pos += 4;
            bytes.Write(BaseNodeID); pos += 4;
        }

    }
}
