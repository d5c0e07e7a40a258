using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Segmenter.AST;
using BaseNode = ILNumerics.Accelerator.AST.BaseNode;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Adds two arguments. 
    /// </summary>
    /// <typeparam name="T">The value type applied in the function.</typeparam>
    public class AddNode<T> : BinaryNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="A">The node representing the first input argument.</param>
        /// <param name="B">The node representing the second input argument (the supplemental input).</param>
        public AddNode(BaseNode A, BaseNode B)
            : base("Add", typeof (T), A, B)
        {
        }

        /// <summary>
        /// For internal use only.
        /// </summary>
        internal AddNode(ILNumerics.Accelerator.Segmenter.AST.AddNode<T> source, params BaseNode[] children) 
            : base("Add", typeof(T), children?[0], children?[1]) {
            // A null children array gives null for both operands instead of throwing.
            this.Tag = source.Tag;
        }

        // used for cloning
        private AddNode(AddNode<T> source) : base(source)
        {
        }

        #region Member overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new AddNode<T>(this);
        }

        /// <summary>
        /// Builds an expression which is represents the addition operation performed by this node.
        /// </summary>
        /// <returns>Plus operator (legacy mode).</returns>
        public override string WriteScalar()
        {
            return " + ";
        }

        #endregion


        /// <summary>
        /// Builds an expression which represents the addition operation performed by this node.
        /// </summary>
        /// <typeparam name="T1">The output medium for the expressions.</typeparam>
        /// <param name="varInNameL">The representation of the left operand. May depend on target language.</param>
        /// <param name="varInNameR">The representation of the right operand. May depend on target language.</param>
        /// <param name="composer">The composer which is solely used for composition.</param>
        /// <param name="v">Not used.</param>
        /// <returns>An expression representing addition of both inputs.</returns>
        public override T1 GetBinaryExpression<T1>(T1 varInNameL, T1 varInNameR, Composer<T1> composer, int v)
        {
            bool saturatable = IsTypeSaturatable();
            // Only CLR kernels need the CLRKernelBase prefix for add_sat; the OpenCL code calls
            // add_sat directly.
            string clrKernelBaseName = composer.Kind == SegmentKernelKind.CLR ? "CLRKernelBase." : "";

            switch (composer.Kind)
            {
                case SegmentKernelKind.CLR: case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                    CompoundExpression saturate = new CompoundExpression(clrKernelBaseName + "add_sat({0}, {1})", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    CompoundExpression normal = new CompoundExpression("{0} + {1}", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    // For types that can saturate, a null setting decides at runtime, true always
                    // saturates, and false falls through to the plain sum.
                    if (saturatable)
                    {
                        if (composer.Context.UserCodeSettings.SaturateIntegerOps == null)
                        {
                            // Saturation is used only when the context ArrayStyle equals
                            // ILNumericsV4. Both sides of the comparison come from the context, so
                            // child nodes see the same value.
                            var switchSat = new ConditionalExpression(saturate, normal, new ValueEqualsCondition(
                                    new ContextPropertyExpression("get_ArrayStyle"), // this will not overall in recursions: the context is preserved and passed to the children!
                                    new CodeLiteral(ArrayStyles.ILNumericsV4.ToString())) // the context should contain the required string (which comes from the CLR context and is valid anywhere).
                            );
                            return composer.Compose("{0}", (T1)(object)switchSat, default(T1));
                        }
                        else if (composer.Context.UserCodeSettings.SaturateIntegerOps.Value)
                        {
                            return composer.Compose("{0}", (T1)(object)saturate, default(T1));
                        }
                    }
                    return composer.Compose("{0}", (T1)(object)normal, default(T1));
                case SegmentKernelKind.Scalar:
                    if (saturatable)
                    {
                        if (composer.Context.UserCodeSettings.SaturateIntegerOps == null)
                        {
                            // The scalar path puts the same ArrayStyle check into the generated
                            // code, because a string composer cannot hold a conditional
                            // expression.
                            return composer.Compose("Settings.ArrayStyle == ArrayStyles.ILNumericsV4 ? CLRKernelBase.add_sat({0}, {1}) : ({0} + {1})", varInNameL, varInNameR);
                        }
                        else if (composer.Context.UserCodeSettings.SaturateIntegerOps.Value)
                        {
                            return composer.Compose("CLRKernelBase.add_sat({0}, {1})", varInNameL, varInNameR);
                        }
                    }
                    return composer.Compose("{0} + {1}", varInNameL, varInNameR);
                case SegmentKernelKind.Legacy:
                    // Legacy code always uses the plain operator, whatever the saturation setting.
                    return composer.Compose("{0} + {1}", varInNameL, varInNameR);
                default:
                    // Unsupported kinds return null.
                    return default(T1);
            }
        }
 
    }
}
