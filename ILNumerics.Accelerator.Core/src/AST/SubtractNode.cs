/*
 * Emits code for element-wise subtraction of two inputs, choosing between the saturating call
 * sub_sat and the plain minus operator. The choice depends on whether the element type is
 * saturatable and on the user setting SaturateIntegerOps. If the setting is unset, a runtime check
 * of the array style decides; true forces saturation; false or a non-saturatable type gives plain
 * subtraction. Scalar kernels get the same three cases as text, and SetSize and Legacy always use
 * plain subtraction.
 */
using ILNumerics.Accelerator.Segmenter;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.AST
{
    public class SubtractNode<T> : BinaryNode
    {

        public SubtractNode(BaseNode A, BaseNode B) : base("Subtract", typeof(T), A, B) { }

        protected SubtractNode(SubtractNode<T> source) : base(source) { }


        /// <summary>
        /// Null children give null inputs; a children array with fewer than two nodes throws on
        /// indexing.
        /// </summary>
        internal SubtractNode(Segmenter.AST.SubtractNode<T> source, params BaseNode[] children) : base( name: "Subtract",
                                                                                                        type: typeof(T),
                                                                                                        A: children?[0],
                                                                                                        B: children?[1])
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {

            return new SubtractNode<T>(this);
        }

        /// <inheritdoc />
        public override string WriteScalar()
        {
            return " - ";
        }

        /// <inheritdoc />
        public override T1 GetBinaryExpression<T1>(T1 varInNameL, T1 varInNameR, Composer<T1> composer, int v)
        {
            bool saturatable = IsTypeSaturatable();
            // Prefixing class name of CLRKernelBase because AntLR is importing class not class members. That is why we cannot use import namespace for class members.
            string prefix = composer.Kind == SegmentKernelKind.CLR ? "CLRKernelBase." : "";
            // The prefix is empty for GPU and CPU, so their text calls sub_sat unqualified.
            switch (composer.Kind)
            {
                // use saturated version if available
                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    CodeExpression satSubtraction = new CompoundExpression(prefix + "sub_sat({0}, {1})", varInNameL as CodeExpression,
                                                                                                        varInNameR as CodeExpression);
                    CodeExpression subtraction = new CompoundExpression("{0} - {1}", varInNameL as CodeExpression,
                                                                                     varInNameR as CodeExpression);
                    // With the setting unset, the result selects sub_sat when the context's
                    // ArrayStyle equals ILNumericsV4 and plain subtraction otherwise. E.g. inputs
                    // a and b on a CLR kernel give "CLRKernelBase.sub_sat(a, b)" or "a - b".
                    if(saturatable && !composer.Context.UserCodeSettings.SaturateIntegerOps.HasValue)
                    {
                        // selection criterion saturation on/off
                        ConditionalExpression selCrit = new ConditionalExpression(satSubtraction, subtraction,
                            new ValueEqualsCondition(new ContextPropertyExpression("get_ArrayStyle"), new CodeLiteral("ILNumericsV4")));
                        return composer.Compose("{0}", selCrit as T1);
                    }
                    else if(saturatable && composer.Context.UserCodeSettings.SaturateIntegerOps.GetValueOrDefault())
                    {
                        // saturation switched on
                        return composer.Compose("{0}", satSubtraction as T1);
                    }else
                    {
                        // saturation switched off
                        return composer.Compose("{0}", subtraction as T1);
                    }
                case SegmentKernelKind.Scalar:
                    // use saturated version if available
                    if(saturatable && !composer.Context.UserCodeSettings.SaturateIntegerOps.HasValue)
                    {
                        // selection criterion saturation on/off
                        return composer.Compose("Settings.ArrayStyle == ArrayStyles.ILNumericsV4 ? CLRKernelBase.sub_sat({0}, {1}) : ({0} - {1})", varInNameL, varInNameR);
                    }else if(saturatable && composer.Context.UserCodeSettings.SaturateIntegerOps == true)
                    {
                        // saturation switched on
                        return composer.Compose("CLRKernelBase.sub_sat({0}, {1})", varInNameL, varInNameR);
                    }else
                    {
                        // saturation switched off
                        return composer.Compose(  "{0} - {1}", varInNameL, varInNameR);
                    }
                case SegmentKernelKind.SetSize:
                case SegmentKernelKind.Legacy:

                    return composer.Compose(  "{0} - {1}", varInNameL, varInNameR);
            }
            // Kernel kinds without a case return the default of T1.
            return default(T1);
        }
        #endregion
    }


}
