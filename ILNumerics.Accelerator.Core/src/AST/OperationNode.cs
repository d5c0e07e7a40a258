/*
 * Base for operations that hold a fixed array of output data nodes besides their input children.
 * Their input element type starts equal to the result type. Cloning copies and re-parents the
 * outputs the same way InnerNode does the children, and the search also visits the outputs.
 */
using System;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;

namespace ILNumerics.Accelerator.AST
{
    public abstract class OperationNode : InnerNode
    {
        public readonly DataNode[] Outputs;
        public abstract string GetCostExpression(DeviceTypes deviceCategory);

        public virtual Type InputType { get; internal set; }

        public OperationNode(string name, Type type, uint numberChildren, uint numberOutputs) :
            base(name, type, numberChildren)
        {
            Outputs = new DataNode[numberOutputs];
            // Derived code can reset this internally; BinaryNode.IsTypeSaturatable tests this
            // value rather than Type.
            InputType = type;
        }


        protected OperationNode(OperationNode source) : base(source)
        {
            InputType = source.InputType;
            Outputs = new DataNode[source.Outputs.Length];
            for (int i = 0; i < Outputs.Length; ++i)
            {
                Outputs[i] = source.Outputs[i]?.Clone() as DataNode;
                if (Outputs[i] != null)
                {
                    Outputs[i].Parent = this;
                }
            }
        }

        public override T Find<T>(Func<T, bool> predicate = null, bool downwards = true)
        {
            if (this is T)
                if (predicate == null || predicate(this as T))
                    return this as T;
            if (downwards)
            {
                foreach (var child in Children)
                {
                    if (child != null)
                    {
                        var res = child.Find(predicate, downwards);
                        if (res != null)
                            return res;
                    }
                }
                // Outputs are searched only when T is exactly OutputArray, and only after every
                // child has failed. Any other T, even a base type of OutputArray, skips them.
                if (typeof(T) == typeof(OutputArray))
                    foreach (var child in Outputs)
                    {
                        if (child != null)
                        {
                            if (predicate == null || predicate(child as T))
                                return child as T;
                        }
                    }

            }
            else
            {
                // The upward search passes false, so ancestors do not descend again into other
                // branches.
                if (Parent != null)
                    return Parent.Find<T>(predicate, false);
            }
            return null;
        }
    }
}
