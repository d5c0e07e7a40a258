using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Types;
using System;
using C2_OutputArray = ILNumerics.Accelerator.Segmenter.AST.OutputArray;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Dense array node for the variable assigned on the left hand side. Min/max reductions also
    /// use it as their index output.
    /// </summary>
    public class OutputArray : DenseArray {

        /// <summary>
        /// Create an output AST Node
        /// </summary>
        /// <param name="name">Name of the variable on LHS of the expression</param>
        public OutputArray(string name, Type elementType, object tag = null) : base(name, null, elementType) { this.Tag = tag; }

        /// <summary>
        /// Cloning ctor
        /// </summary>
        protected OutputArray(OutputArray source) : base(source) { }

        /// <summary>
        /// Only the name and element type are taken from the segmenter node; children are ignored.
        /// </summary>
        internal OutputArray(C2_OutputArray source, params BaseNode[] children) : base(source.Name, null, source.Type) {
            Tag = source.Tag;
        }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new OutputArray(this);
        }

        /// <summary>
        /// Create an identifier for this node
        /// </summary>
        public override string getIdentifier() {
            // The identifier depends only on the element type, e.g. "<Int32>outarr".
            return "<" + Type.Name + ">outarr";
        }
    }
}
