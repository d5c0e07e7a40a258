using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Types;
using System;
using System.Collections.Generic;
using AS = ILNumerics.Accelerator.Segmenter;
using C2_DenseArray = ILNumerics.Accelerator.Segmenter.AST.DenseArray;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;
using C2_InputArray = ILNumerics.Accelerator.Segmenter.AST.InputArray;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Dense array node for a variable read on the right hand side. IsScalar is always false for
    /// it, even if the array holds a single value at runtime.
    /// </summary>
    public class InputArray : DenseArray {
        /// <summary>
        /// Create an input AST Node
        /// </summary>
        /// <param name="name">Name of the variable on RHS of the expression</param>
        /// <param name="elementType">Type of the single elements of the array</param>
        public InputArray(string name, Type elementType) : base(name, null, elementType) { }

        /// <summary>
        /// Create an input AST Node
        /// </summary>
        /// <param name="name">Name of the variable on RHS of the expression</param>
        /// <param name="elementType">Type of the single elements of the array</param>
        /// <param name="parameters">A set of parameters</param>
        public InputArray(string name, Type elementType, IEnumerable<Parameter> parameters = null, object tag = null) : base(name, elementType, parameters) {
            this.Tag = tag;
        }

        /// <summary>
        /// Only the name and element type are taken from the segmenter node; children are ignored.
        /// </summary>
        internal InputArray(C2_InputArray source, params BaseNode[] children) : base(source.Name, null, source.Type) {
            Tag = source.Tag;
        }

        /// <summary>
        /// Cloning ctor
        /// </summary>
        /// <param name="source">created instance becomes copy of source</param>
        protected InputArray(InputArray source) : base(source) { }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new InputArray(this);
        }

        /// <inheritdoc cref="BaseNode.IsScalar"/>
        public override bool IsScalar => false;

        /// <summary>
        /// Flag indicating, if the array actually is a scalar (== a single value != 0;
        /// this is not the same is calling IsExpandedScalar)
        /// </summary>
        public SegmentScalarKind ScalarKind {
            // Resolved through the owning segment on every access, so OwnerSegment must be set
            // before this is read.
            get { return OwnerSegment.GetJitScalarKindFor(this); }
        }

        /// <summary>
        /// Create an identifier for this node
        /// </summary>
        public override string getIdentifier() {
            // The identifier depends only on the element type, e.g. "<Double>inarr", so all input
            // arrays of one type share it.
            return "<" + this.Type.Name + ">inarr";
        }
    }
}
