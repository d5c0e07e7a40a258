using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using BaseNode = ILNumerics.Accelerator.AST.BaseNode;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Helpers for searching, value tests, replacing nodes and converting between the segmenter
    /// tree and the core tree.
    /// </summary>
    public static class ExtensionMethods {

        #region Search the variable name of a given node

        /// <summary>
        /// Find the node which gets assigned in the transformation represented by the
        /// given AST starting at <paramref name="start"/>. 
        /// </summary>
        /// <param name="start">The node to start the search at. Usually an assignment node or a data node.</param>
        /// <returns>The variable name of the node which gets effectively assigned (result of the given transformation).</returns>
        public static string DISABLED_FindSourceVariableName(this BaseNode start) {
            // A reduction or data node is itself the result; any other start node is searched,
            // itself included.
            if (start is ReductionNode || start is DataNode) {
                return start?.GetVariableName();
            }
            var result = start.Find<BaseNode>(n => n is ReductionNode || n is DataNode, includeSelf: true);
            return result?.GetVariableName();
        }

        #endregion

        #region HasXXX - Value tests 

        /// <summary>
        /// Test: is ScalarConstant AST containing a specific integer value?
        /// </summary>
        public static bool HasIntegerValue(this ScalarConstant node, int testValue) {
            object val = node.Value;
            if (val != null) {
                // The value is compared as a double, so 2.6 does not compare equal to 3; a value that
                // cannot convert throws instead of returning false.
                if (Convert.ToDouble(val) == testValue)
                    return true;
            }
            return false;
        }

        #endregion

        #region WithNewLeaf, AsNewRoot

        /// <summary>
        /// Replaces <paramref name="oldNode"/> in the tree spanned by <paramref name="ast"/> by the 
        /// <paramref name="newNode"/>. 
        /// </summary>
        /// <param name="ast">The tree to place in.</param>
        /// <param name="oldNode">The oldNode to be replaced by new node.</param>
        /// <param name="newNode">The new node.</param>
        /// <returns>A clone of the original tree with the oldNode replaced by the newNode. The nodes
        /// are set up so that the entire tree is valid.</returns>
        public static BaseNode WithNewLeaf(this ILNumerics.Accelerator.AST.BaseNode ast,
            BaseNode oldNode, BaseNode newNode) {
            // Replacing the root returns newNode itself and does not clone.
            if (object.Equals(ast, oldNode))
                return newNode;
            var newAst = ast.Clone();
            // The nodes are matched by ID, because the clone holds new objects and a reference
            // match would always fail.
            var oldNodeOnTarget = newAst.Find<BaseNode>(n => n.ID == oldNode.ID, includeSelf: true);
            if (oldNodeOnTarget != null) {
                if (oldNodeOnTarget.Parent == null) {
                    // A root has no parent slot to replace; callers should use the early return
                    // above for that case.
                    throw new System.ArgumentException("This method expected 'oldNode' to be an inner node /leaf. The node found is a root.");
                }
                var pinner = oldNodeOnTarget.Parent as InnerNode;
                if (pinner != null) {
                    var children = pinner.Children;
                    for (int i=0; i<children.Length; i++) {
                        if (children[i] == oldNodeOnTarget) {
                            // This writes into the clone's Children array in place, and resets
                            // Parent so that walking up from newNode reaches the cloned tree.
                            children[i] = newNode;
                            newNode.Parent = pinner;
                            return newAst;
                        }
                    }
                }
            }
            // This is reached when no node carries the ID, or when the parent is not an InnerNode.
            throw new System.ArgumentException("Unable to replace the node. Check that 'oldNode' exists in the 'ast'!");
        }

        /// <summary>
        /// Make the given node (denoted by <paramref name="newRoot"/>) the root of the AST denoted by 'ast'.
        /// </summary>
        /// <param name="ast">The AST in question</param>
        /// <param name="newRoot">The new root node (which exists in terms of its ID in 'ast')</param>
        /// <returns>The node matching <paramref name="newRoot"/> by its ID within a clone of the original tree. 
        /// The reference returned is not necessarily the same as the object referenced by 'newRoot'</returns>
        public static BaseNode AsNewRoot(this ILNumerics.Accelerator.AST.BaseNode ast,
            BaseNode newRoot) {
            // The result belongs to the cloned tree, so its Parent still points into that clone;
            // it is null when the ID is missing.
            var newAst = ast.Clone();
            var result = newAst.Find<BaseNode>(n => n.ID == newRoot.ID, includeSelf: true);
            return result;
        }

        #endregion


        public static BaseNode AsCoreAST(this ILNumerics.Accelerator.Segmenter.AST.BaseNode segRoot) {
            if (segRoot == null) {
                return null;
            }
            var type = segRoot.GetType();
            // The leading word characters of the type name are used, so a generic name like
            // "ZerosNode`1" becomes "ZerosNode".
            var segName = Regex.Match(type.Name, @"^\w+").Value;
            var coreType = typeof(BaseNode).Assembly.GetTypes()
                .First(t => t.FullName.StartsWith("ILNumerics.Accelerator.AST." + segName));
            if (type.IsGenericType) {
                // The core generic type gets the same type arguments as the segmenter node, for
                // example ZerosNode<double>.
                coreType = coreType.MakeGenericType(type.GetGenericArguments());
            }
            var children = new List<BaseNode>();
            foreach (var c in segRoot.Children) {
                children.Add(AsCoreAST(c));
            }
            // Children are converted depth first, then the internal (segment node, children)
            // constructor is found through the NonPublic binding flag.
            return (BaseNode)Activator.CreateInstance(coreType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.Instance, null, 
                new object[] { segRoot, children.ToArray() }, 
                null); 
        }

        /// <summary>
        /// Return a C# literal for the given scalar value node.
        /// </summary>
        /// <param name="scalar">The scalar to get the value of.</param>
        /// <returns>The corresponding constant for C# DSL</returns>
        public static string GetValueLiteralCSharp(this ScalarConstant scalar) {
            if (scalar == null) {
                return null;
            }
            double tmp;
            // special / constant tags: Inf, Pi, e ... 
            if (scalar.Tag != null &&
                double.TryParse(scalar.Tag.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out tmp) &&
                !double.IsNaN(tmp)) {
                    return scalar.Tag.ToString();
            }
            // The result looks like "(Double)(1.5)", and the value is formatted using the invariant
            // culture.
            return string.Format(CultureInfo.InvariantCulture, "({0})({1})",scalar.Type.Name, scalar.Value);
        }
    }

}
