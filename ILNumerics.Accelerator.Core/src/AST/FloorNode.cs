using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Types;
using System;
using System.Linq;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;
namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Describes an elementwise floor operation on a single input array.
    /// Output array will have same shape and the target type (see Type).
    /// </summary>
    public class FloorNode<T> : UnaryNode {
        /// <summary>
        /// Create a node instance
        /// </summary>
        public FloorNode(BaseNode A) : base("Floor", typeof(T), A) { }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        /// <param name="source">Source to clone from</param>
        private FloorNode(FloorNode<T> source) : base(source) { }

        /// <summary>
        /// Converting constructor from the segmenter tree. Only the first child becomes the
        /// operand, so children must hold at least one node; the Tag is carried over.
        /// </summary>
        internal FloorNode(ILNumerics.Accelerator.Segmenter.AST.FloorNode<T> source, params BaseNode[] children) : base("Floor", typeof(T), children.First()) {
            Tag = source.Tag;
        }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new FloorNode<T>(this);
        }

        /// <summary>
        /// Implements code generation for the floor operation.
        /// </summary>
        /// <param name="varInName">Variable name of the input variable.</param>
        /// <param name="composer">Provides current code generation state</param>
        /// <param name="targetOutputIndex">Will be 0 if no other nodes are present in the current kernel -> returns
        /// computation expression string. Otherwise an inner node is involved and it is ok to just return the variabe name.</param>
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0) {
            // Only the outermost expression of a kernel emits the floor call. For any other output
            // index the input name is passed through unchanged.
            if (targetOutputIndex == 0) {
                switch (composer.Kind) {
                    case SegmentKernelKind.Scalar:
                        // Going through double lets every element type T use Math.Floor; the
                        // result is cast back to T.
                        return composer.Compose("(" + typeof(T).Name + ")System.Math.Floor((double)({0}))", varInName);
                    case SegmentKernelKind.Legacy:
                        return composer.Compose(Name.ToLower() + "({0})", varInName);
                    case SegmentKernelKind.CLR:
                        // apply to single values
                        CodeExpression v1 = new CompoundExpression("({0}).Floor()", varInName as CodeExpression);
                        CodeExpression v2 = new CompoundExpression("(" + typeof(T).Name + ")System.Math.Floor((double)({0}))", varInName as CodeExpression);
                        // Vectorized code uses the vector Floor() form when the vector length is
                        // not 1, and the scalar Math.Floor form otherwise.
                        ConditionalExpression v = new ConditionalExpression(v1, v2, new IsVectorLenUnequalCondition(1));
                        return composer.Compose("{0}", v as T1);
                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        // OpenCL provides floor as a built-in for both CPU and GPU kernels.
                        return composer.Compose("floor({0})", varInName);
                }
            }
            // Also reached for kernel kinds not listed in the switch.
            return varInName;
        }
    }
}
