using System;
using ILNumerics.Accelerator.Segmenter.AST;
using Microsoft.CodeAnalysis;

namespace ILNumerics.Accelerator.Segmenter {
    public partial class CSharpSegmenter : Segmenter {

        /// <summary>
        /// Builds the segment nodes of one operation. method is the operator or library function
        /// that the node stands for; its nodes take their Origin from it.
        /// </summary>
        private sealed partial class NodeFactory {

            private readonly CSharpSegmenter bn;
            private readonly IMethodSymbol method;

            internal NodeFactory(CSharpSegmenter segmenter, IMethodSymbol method) {
                bn = segmenter;
                this.method = method;
            }

            private BaseNode origin(BaseNode node) {
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            // Exp and Fix exist for double and float, as the other element-wise functions above.
            internal BaseNode Exp<T>(BaseNode operand) => origin(new ExpNode<T>(operand, null));
            internal BaseNode Fix<T>(BaseNode operand) => origin(new FixNode<T>(operand, null));

            // The conversions between integer and floating point numbers of the same size; T is the
            // target element type, inputType the operand's.
            internal Func<BaseNode, BaseNode> ToFloat<T>(Type inputType) => operand => origin(new ToFloatNode<T>(operand, inputType));
            internal Func<BaseNode, BaseNode> ToInteger<T>(Type inputType) => operand => origin(new ToIntegerNode<T>(operand, inputType));

            // Reductions along dimension dim; Max, as Min above, may also give the indices in I.
            internal BaseNode Sum<T>(BaseNode A, uint dim) => origin(new SumNode<T>(A, dim));
            internal BaseNode Prod<T>(BaseNode A, uint dim) => origin(new ProdNode<T>(A, dim));
            internal BaseNode Any<T>(BaseNode A, uint dim) => origin(new AnyNode<T>(A, dim));
            internal BaseNode Max<T>(BaseNode A, uint dim, OutputArray I) => origin(new MaxNode<T>(A, dim, I));
        }
    }
}
