using ILNumerics.Accelerator.Segmenter;
using System;
using System.Diagnostics.Contracts;
#if DEBUG
#endif

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// The abstract base class for scalar parameters
    /// </summary>
    public abstract class ScalarNode : Parameter
    {
        /// <summary>
        /// The type which is expected in the generated kernel.
        /// </summary>
        public Type TypeDefined { get; set; }


        protected ScalarNode(ScalarNode source) : base(source)
        {
            TypeDefined = source.TypeDefined;
        }

        protected ScalarNode(string name, Type elementType, Type targetType, string argumentName) : base(name, elementType, 0, argumentName)
        {
            TypeDefined = targetType;
        }
    }

}
