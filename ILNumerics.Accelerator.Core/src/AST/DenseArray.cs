/*
 * Base for array data nodes built either from at most one input child or from a list of parameter
 * children, both handed to DataNode.
 */
using System;
using System.Collections.Generic;
using ILNumerics.Core;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;

namespace ILNumerics.Accelerator.AST
{
    public abstract class DenseArray : DataNode
    {
        public DenseArray(string name, BaseNode A, Type type) :
            base(name, A, type)
        {
        }

        public DenseArray(string name, Type type, IEnumerable<Parameter> parameter) :
            base(name, type, parameter)
        {
        }
        protected DenseArray(DenseArray source) : base(source)
        {
        }
        /// <summary>
        /// This is a fixed value; unlike InnerNode, it does not add the complexity of the children.
        /// </summary>
        public override int GetComplexity()
        {
            return 2;
        }
    }
}
