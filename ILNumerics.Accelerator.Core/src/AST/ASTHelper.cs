/*
 * Runs predicate searches over a syntax tree by handing small visitors to ASTIterator.Iterate with
 * ID renaming turned off, so a search never triggers the VariableNamer pass. Any reports whether
 * some node matched. FindMany collects the matching nodes of one type in the iterator's order:
 * children come before their parent, and an operation node's outputs come right after it.
 */
using ILNumerics.Compute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ILNumerics.Accelerator.AST {
    public static class ASTHelper {


        public static bool Any(this BaseNode ret, Func<BaseNode, bool> predicate) {
            var it = new AnyIterator(predicate);
            ASTIterator.Iterate(ret, it, null, false);
            return it.AnyFound;
        }

        public static IEnumerable<T> FindMany<T>(this BaseNode ret, Func<T, bool> predicate = null) where T : BaseNode {
            var it = new FindManyIterator<T>(predicate);
            ASTIterator.Iterate(ret, it, null, false);
            return it.NodesFound;
        }

        internal class AnyIterator : IVisitor {
            public Func<BaseNode, bool> Predicate { get; private set; }
            public bool AnyFound { get; private set; }
            public AnyIterator(Func<BaseNode, bool> predicate) {
                this.Predicate = predicate;
            }

            public void BeginVisit(WriterContext context, BaseNode node) {
            }
            public void EndVisit(WriterContext context, BaseNode node) {
            }
            public void Visit(WriterContext context, BaseNode node) {
                // The OR short-circuits, so once a match is seen the predicate is no longer
                // called, but the traversal still runs over the rest of the tree.
                AnyFound = AnyFound || Predicate(node); ;
            }
        }

        internal class FindManyIterator<T> : IVisitor where T : BaseNode {
            public Func<T, bool> Predicate { get; private set; } = delegate (T a) { return true; };
            public IEnumerable<T> NodesFound { get; private set; } = new List<T>();
            public FindManyIterator(Func<T, bool> predicate) {
                // A null predicate keeps the default, which accepts every node of type T.
                if (predicate != null)
                    this.Predicate = predicate;
            }

            public void BeginVisit(WriterContext context, BaseNode node) {
            }
            public void EndVisit(WriterContext context, BaseNode node) {
            }
            public void Visit(WriterContext context, BaseNode node) {
                if (node is T && Predicate(node as T))
                    (NodesFound as List<T>).Add(node as T);
            }
        }
    }
}
