using ILNumerics.Accelerator.Core;
using System;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;
using AS = ILNumerics.Accelerator.Segmenter;
namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Describes a call to an ones/Ones(...) function/indexer with
    /// the given dimensions / size information structure.
    /// </summary>
    public class OnesNode<T> : ConstantArray {

        /// <summary>
        /// Create a new node instance based on the given SizeDefinition
        /// </summary>
        /// <param name="size">SizeDefinition which describes the shape of the (eventually expanded) result.</param>
        public OnesNode(SizeDefinition size) : base("Ones", typeof(T), size) { }

        /// <summary>
        /// cloning ctor
        /// </summary>
        protected OnesNode(OnesNode<T> source) : base(source) { }

        /// <summary>
        /// children[0] must be a SizeDefinition; anything else makes the as-cast pass a null size.
        /// </summary>
        internal OnesNode(ILNumerics.Accelerator.Segmenter.AST.OnesNode<T> source, params BaseNode[] children) : base("Ones", typeof(T), (children != null ? children[0] : null) as SizeDefinition) {
            this.Tag = source.Tag;
        }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new OnesNode<T>(this);
        }

        /// <summary>
        /// Implement to write code for a single value, LHS of an assignment expression.
        /// </summary>
        /// <param name="kind">Addresses the kind of the target kernel the output expression is generated for.</param>
        /// <param name="parameters">Optional parameters</param>
        internal override string GetComputationExpression(SegmentKernelKind kind, object[] parameters) {
            switch (kind) {
                case SegmentKernelKind.Scalar:
                    // Scalar kernels need only the constant itself, not an array.
                    return "1";
                case SegmentKernelKind.Legacy:
                    // Legacy code recreates the full ones<T>(size) call from the size definition.
                    return string.Format("ones<{0}>({1})", this.Type.Name, this.Size.GetValue(true));
                default:
                    return base.GetComputationExpression(kind, parameters);
            }
        }

        /// <summary>
        /// Implement to write out code to access this node as right hand side expression.
        /// </summary>
        /// <param name="kind">Specifies the kind of the kernel in which the expression code must be generated.</param>
        /// <param name="v">Number of the unrolledVariation. For UnrolledVariation = 0, the method will generate the original VariableName.</param>
        internal override CodeExpression GetValuesForIndex(SegmentKernelKind kind, uint v) {
            switch (kind) {
                case SegmentKernelKind.CLR:
                    string tn = Type.Name;
                    BaseNode vw = GetVariableInfo();
                    // CLR declares one local per unrolled variation; the {1}/{0} placeholders are
                    // filled by CompoundUnrolledCode. The vector form uses Vector<T>.One and the
                    // scalar form a cast 1; IsVectorizingCondition picks one of them.
                    CompoundUnrolledCode cuc1 = new CompoundUnrolledCode("Vector<" + tn + @"> " + vw.GetVariableName().ToLower() +
                        "_{1}_{0} = Vector<" + tn + ">.One;",
                        new VectorLiteral(""), null, 0);
                    CompoundUnrolledCode cuc2 = new CompoundUnrolledCode("" + tn + @" " + vw.GetVariableName().ToLower() + 
                        "_{1}_{0} = (" + tn + ")1;", 
                        new VectorLiteral(""), null, 0);
                    return new ConditionalExpression(cuc1, cuc2, new IsVectorizingCondition());
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    // Remark: ones doesn't play any importance in vector capability questions (no loads/saves required)
                    string typename = Helper.MapCLR2OCLScalarType(Type.Name);
                    BaseNode vw1 = GetVariableInfo();
                    // OpenCL declares one local per unrolled variation of the mapped OpenCL scalar
                    // type. The first VectorLiteral fills {1} in the type name and the cast, and
                    // the second fills {2} in the variable name.
                    return new CompoundUnrolledCode("" + typename + @"{1} " + vw1.GetVariableName().ToLower() +
                        "_{2}_{0} = (" + typename + @"{1})1;",
                        new VectorLiteral("", false, true, false), new VectorLiteral(""), 0);
                default:
                    // Other kernel kinds produce no value access.
                    return null;
            }
        }
    }
}
