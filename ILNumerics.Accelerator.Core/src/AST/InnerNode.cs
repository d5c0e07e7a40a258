/*
 * Base for nodes that own a fixed-length array of child nodes, keeping the Parent of each non-null
 * child pointing back at its owner. It supplies deep cloning of the children and a depth-first
 * search. It also derives the scalar flag, the complexity and the identifier from the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;

namespace ILNumerics.Accelerator.AST
{
    public abstract class InnerNode : BaseNode
    {
        public readonly BaseNode[] Children;
        protected InnerNode(string name, Type type, uint numberChildren) : base(name, type)
        {
            // Only the array length is fixed here; subclasses such as BinaryNode fill the slots
            // and set the parents themselves.
            Children = new BaseNode[numberChildren];
        }

        protected InnerNode(string name, Type type, IEnumerable<BaseNode> children) : base(name, type)
        {
            // The sequence is enumerated twice, once to count and once to copy, so it must yield
            // the same items both times. A null sequence gives no children.
            Children = new BaseNode[children != null ? children.Count() : 0];
            int i = 0;
            if (children != null)
            {
                foreach (var c in children)
                {
                    Children[i++] = c;
                    if (c != null)
                    {
                        c.Parent = this;
                    }
                }
            }
        }

        protected InnerNode(InnerNode source) : base(source)
        {
            Children = new BaseNode[source.Children.Length];
            for (int i = 0; i < source.Children.Length; ++i)
            {
                // Deep copy: each child is cloned and re-parented to the copy, leaving the source
                // tree unchanged; null slots stay null.
                Children[i] = source.Children[i]?.Clone();
                if (Children[i] != null)
                {
                    Children[i].Parent = this;
                }
            }
        }
        public override T Find<T>(Func<T, bool> predicate = null, bool downwards = true)
        {
            if (this is T)
                if (predicate == null || predicate(this as T))
                    return this as T;
            // Searches in pre-order: this node first, then each child from left to right,
            // returning the first match. With downwards false, only the ancestors are searched.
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

            }
            else
            {
                if (Parent != null)
                    return Parent.Find<T>(predicate, downwards);
            }
            return null;
        }

        public override bool IsScalar
        {
            get
            {
                // True only if every child is scalar, so a node with no children counts as scalar.
                foreach (var child in Children)
                    if (!child.IsScalar)
                        return false;
                return true;
            }
        }

        public override int GetComplexity()
        {
            var ret = 0;
            foreach (var c in Children)
            {
                ret += c.GetComplexity();
            }
            return ret;
        }

        public override string getIdentifier()
        {
            return String.Join(",", Children.Select(c => c.Identifier));
        }
    }
}
