/*
 * Base for parameter nodes that carry an argument name and yield a value through GetValue; a null
 * child count creates no children.
 */
using System;
using System.Collections.Generic;
using ILNumerics;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;

namespace ILNumerics.Accelerator.AST
{
    public abstract class Parameter : InnerNode
    {
        protected Parameter(string name, Type elementType, uint? numChildren, string argumentName) : base(name, elementType, numChildren ?? 0)
        {
            ArgumentName = argumentName;
        }

        protected Parameter(string name, Type elementType, IEnumerable<BaseNode> children, string argumentName) : base(name, elementType, children)
        {
            ArgumentName = argumentName;
        }

        protected Parameter(Parameter source) : base(source)
        {
            ArgumentName = source.ArgumentName;
        }

        public string ArgumentName { get; set; }

        /// <summary>
        /// GeneratorNode inserts this value into generated size code and, for a ScalarConstant,
        /// parses its text as a long.
        /// </summary>
        public abstract object GetValue(bool upperVariableNames);
    }
}
