/*
 * Base for generator nodes whose values are fixed, passing the size and up to three parameters on
 * to GeneratorNode.
 */
using System;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;

namespace ILNumerics.Accelerator.AST
{
    public abstract class ConstantArray : GeneratorNode
    {
        protected ConstantArray(string name, Type elementType, SizeDefinition size, int? axis = null) : base(name, elementType, size, axis)
        {
            Axis = axis;
        }
        protected ConstantArray(string name, Type elementType, SizeDefinition size, Parameter param0, int? axis = null) : base(name, elementType, size, param0, axis)
        {
            Axis = axis;
        }
        protected ConstantArray(string name, Type elementType, SizeDefinition size, Parameter param0, Parameter param1, int? axis = null) : base(name, elementType, size, param0, param1, axis)
        {
            Axis = axis;
        }
        protected ConstantArray(string name, Type elementType, SizeDefinition size, Parameter param0, Parameter param1, Parameter param2, int? axis = null) : base(name, elementType, size, param0, param1, param2, axis)
        {
            Axis = axis;
        }

        /// <summary>
        /// The axis is carried over by GeneratorNode's copy constructor.
        /// </summary>
        protected ConstantArray(ConstantArray source) : base(source)
        {
        }

        /// <summary>
        /// Only the getter is overridden, so this reports true whatever value the inherited setter
        /// stores, including the copy made in BaseNode's copy constructor.
        /// </summary>
        public override bool IsConstant => true;
    }
}
