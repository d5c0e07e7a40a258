/*
 * Builds kernel text by rendering child expressions and inserting them into a composite format
 * string, or stacking them line by line when no format is set. Children are serialized recursively
 * after the base fields, each with its own length header written through CodeExpression.Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Represents expressions consisting of an arbitrary number of expression involved in a given operation.
    /// </summary>
    /** 
     *For example, this could be used for composing a value with an array access like this:
     * 
     * '{0}[{1}]'
     */
    public class CompoundExpression : CodeExpression {

                /// <summary>
        ///  The expressions involved in this expression
        /// </summary>
        protected List<CodeExpression> m_expressions;

        internal IList<CodeExpression> Expressions => this.m_expressions;

        /// <summary>
        /// A null array gives an empty child list; null entries are kept and render as empty text.
        /// </summary>
        public CompoundExpression(string value, params CodeExpression[] expressions) : base(value) {
            this.m_expressions = expressions?.ToList() ?? new List<CodeExpression>();
            this.PlaceHolders = true;
        }

        /// <summary>
        /// Leaves the child list null; Load creates instances through this constructor and
        /// FromBytes then fills the list.
        /// </summary>
        protected internal CompoundExpression() { }

        public override string ToString() {
            string[] code = Expressions.Select(
                                exp => {
                                    // Pushing this node's effective kernel down lets children
                                    // resolve dimensions and factors against the same kernel; a
                                    // child's own KernelOverride still takes precedence.
                                    if (exp != null)
                                        exp.Kernel = this.Kernel;
                                    return (exp?.ToString() ?? "");
                                }).ToArray();
            // For example, Value "{0}[{1}]" with children rendering "a" and "i" yields "a[i]".
            if (!string.IsNullOrEmpty(m_value))
                return string.Format(Value, code);
            else
                return string.Join("\r\n", code);
        }

        public override bool Equals(object obj) {
            if (!base.Equals(obj))
                return false;
            var ce = obj as CompoundExpression;
            return ce.Expressions.SequenceEqual(this.Expressions);
        }

        public override int GetHashCode() {
            int hash = 17 * base.GetHashCode();
            Expressions.Select(s => hash += 17 * s.GetHashCode());
            return hash;
        }

        internal override void FromBytes(BinaryReader bytes) {
            base.FromBytes(bytes);
            int cnt = bytes.ReadInt32();
            m_expressions = new List<CodeExpression>(cnt);
            for (int i = 0; i < cnt; i++)  {
                m_expressions.Add(CodeExpression.Load(bytes));
            }
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            // Save writes its own headers and does not report through pos, so the bytes written
            // here are measured from the stream position instead.
            long p0 = bytes.BaseStream.Position;
            bytes.Write(m_expressions.Count);
            foreach (var kid in Expressions) {
                CodeExpression.Save(bytes, kid);
            }
            pos += (int)(bytes.BaseStream.Position - p0);
        }

        public override string Value {
            get => m_value;
            protected set => base.Value = value;
        }


    }
}
