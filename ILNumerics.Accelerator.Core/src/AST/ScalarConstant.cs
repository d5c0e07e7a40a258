/*
 * Represents a literal scalar value in the tree. It stores the literal as an object, reports
 * itself as scalar and constant, and returns the literal unchanged as its value. Its identifier
 * includes the literal, so constants with different values get different identifiers.
 */
using ILNumerics.Accelerator.Segmenter;
using System;

namespace ILNumerics.Accelerator.AST
{
    public class ScalarConstant : ScalarNode
    {

        /// <summary>
        /// Holds the constant literal
        /// </summary>
        public object Value { get; private set; }

        public ScalarConstant(Type elementType, Type typeDefined, object literal, string argumentName = null) 
            : base("Constant", elementType, typeDefined, argumentName)
        {
            this.Value = literal;
            IsConstant = true;
        }

        protected ScalarConstant(ScalarConstant source) : base(source)
        {
            this.Value = source.Value;
        }

        /// <summary>
        /// Copies value, names, types and tag from the Segmenter constant; the children are not
        /// used.
        /// </summary>
        internal ScalarConstant(Segmenter.AST.ScalarConstant source, params BaseNode[] children) 
            : base(  name: source.Name,
                     elementType: source.Type, 
                     targetType: source.TypeDefined,
                     argumentName: source.ArgumentName)
        {
            Tag = source.Tag;
            Value = source.Value;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new ScalarConstant(this);
        }

        /// <inheritdoc />
        public override object GetValue(bool upperVariableNames)
        {
            // The upperVariableNames flag has no effect, because a literal carries no name.
            return Value;
        }


        /// <inheritdoc />
        /// <remarks><c>true</c> for constants</remarks>
        public override bool IsScalar
        {
            get { return true; }
        }

        /// <inheritdoc />
        /// <remarks><c>true</c> for constants</remarks>
        public override bool IsConstant
        {
            get { return true; }
        }

        /// <inheritdoc />
        /// <remarks>Returns one for any constant</remarks>
        public override int GetComplexity()
        {
            // Counts as one unit of complexity whatever the literal is.
            return 1;
        }

        /// <inheritdoc />
        /// <remarks>
        /// The value literal is used for the identifier
        /// </remarks>
        public override string getIdentifier()
        {
            // E.g. element type Double and literal 2.5 give "<Double>2.5".
            return string.Format("<{0}>{1}",Type.Name,Value);
        }
        #endregion

    }


}
