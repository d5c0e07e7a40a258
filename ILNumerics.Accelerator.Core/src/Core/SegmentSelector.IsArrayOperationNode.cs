using Microsoft.CodeAnalysis;

namespace ILNumerics.Accelerator.Core {
    public partial class SegmentSelector {

        /// <summary>
        /// True, if <paramref name="node"/> is an expression whose type is an array of ILNumerics (derives from
        /// ILNumerics.BaseArray).
        /// </summary>
        internal static bool isArrayOperationNode(SyntaxNode node, SemanticModel model) {
            var baseArray = model.Compilation.GetTypeByMetadataName("ILNumerics.BaseArray");
            for (var type = model.GetTypeInfo(node).Type; type != null && baseArray != null; type = type.BaseType) {
                if (SymbolEqualityComparer.Default.Equals(type, baseArray))
                    return true;
            }
            return false;
        }
    }
}
