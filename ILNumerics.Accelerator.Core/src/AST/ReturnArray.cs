/*
 * Marks the dense array that a segment returns; it wraps the node producing it and adds the
 * element type to its identifier.
 */
using ILNumerics.Accelerator.Segmenter;
using System;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Implements the DenseArray Return point of a segment
    /// </summary>
    /// <remarks>
    /// Contains the output (return) array
    /// </remarks>
    public class ReturnArray : DenseArray
    {

        public ReturnArray(Type elementType, BaseNode child)

            : base("Ret", child, elementType)
        {

        }

        protected ReturnArray(ReturnArray source) : base(source) { }

        /// <summary>
        /// Takes its name and type from the Segmenter node, so the name need not be "Ret". The
        /// children array must hold at least one node.
        /// </summary>
        internal ReturnArray(Segmenter.AST.ReturnArray source, params BaseNode[] children) : base(name: source.Name,
                                                                                                  A: children[0],
                                                                                                  type: source.Type)
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new ReturnArray(this);
        }


        /// <inheritdoc />
        public override string getIdentifier()
        {
            // Puts the element type and an arrow before the base identifier, e.g. "<Double><-"
            // followed by it.
            return "<" + Type.Name + ">" + "<-" + base.getIdentifier();
        }
        #endregion

    }
}
