/*
 * Checks counts in a segment AST: exactly one RootNode, and ReturnArray counts of exactly one
 * without OutputArray nodes or at most one with them.
 */
using ILNumerics.Accelerator.Segmenter.AST;

using System;
using System.Linq;

namespace ILNumerics.Accelerator.Segmenter
{
    public static class Helper
    {

        public static bool ASTContainsOneRootNode(BaseNode ast)
        {
            return ast.FindMany<RootNode>().Count() == 1;
        }

        internal static bool ContainsAtLeastOneOutput(BaseNode ast)
        {
            return ast.FindMany<OutputArray>().Count() == 0 ?
                ast.FindMany<ReturnArray>().Count() == 1 :
                ast.FindMany<ReturnArray>().Count() <= 1;
        }
    }
}
