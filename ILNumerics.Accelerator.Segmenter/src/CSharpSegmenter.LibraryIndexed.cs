/*
 * Declares a delegate type, shared across this partial segmenter, that builds binary AST nodes.
 */
using ILNumerics.Accelerator.Segmenter.AST;
using Microsoft.CodeAnalysis;

namespace ILNumerics.Accelerator.Segmenter {
    public partial class CSharpSegmenter : Segmenter {

        /// <summary>
        /// Takes left and right operand nodes and returns the node combining them.
        /// </summary>
        private delegate BaseNode binaryFactory<T>(BaseNode left, BaseNode right);

    }
}
