/*
 * Represents a named scalar passed into a kernel as a parameter. Its value is its variable name,
 * upper-cased on request, and its identifier depends only on the element type. Nodes are built
 * directly, copied through Clone, or converted from a Segmenter variable together with its tag.
 */
using ILNumerics.Accelerator.Segmenter;
using System;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Implements a scalar variable used as a kernel function parameter
    /// </summary>
    public class ScalarVariable : ScalarNode
    {

        public ScalarVariable(string name, Type type, Type targetType, object tag = null, string argumentName = null) 
            : base(name, type, targetType, argumentName)
        {
            this.Tag = tag;
        }

        protected ScalarVariable(ScalarVariable source) : base(source)
        {

        }

        internal ScalarVariable(Segmenter.AST.ScalarVariable source, params BaseNode[] children) 
            : base(name: source.Name, elementType: source.Type, targetType: source.TypeDefined, 
                   argumentName: source.ArgumentName)
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new ScalarVariable(this);
        }

        /// <inheritdoc />
        public override object GetValue(bool upperVariableNames)
        {
            if(upperVariableNames)
            {
                // Upper-cases whatever GetVariableName returns; without the flag that name is
                // returned as it is.
                return GetVariableName().ToUpper();
            }
            return GetVariableName();
        }

        /// <inheritdoc />
        /// <remarks><c>true</c> always.</remarks>
        public override bool IsScalar
        {
            get { return true; }
        }



        /// <inheritdoc />
        /// <remarks>1 for any scalar</remarks>
        public override int GetComplexity()
        {
            return 1;
        }

        /// <inheritdoc />
        /// <remarks>Any scalar asks for the same kernel</remarks>
        public override string getIdentifier()
        {
            // The variable's name is left out, so every scalar variable of one element type, e.g.
            // Int32, yields "<Int32>scalvar".
            return "<" + Type.Name + ">" + "scalvar";
        }
        #endregion

    }
}
