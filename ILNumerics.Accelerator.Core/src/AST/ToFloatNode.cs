/*
 * Converts integer elements to floating point of the same byte size and produces the conversion
 * text for each kernel kind. The constructor allows only float and double as T and sets the input
 * type from its size: 4 bytes reads int, 8 bytes reads long. Legacy kernels are not supported and
 * throw. The node reports itself as not type preserving, because its output type differs from its
 * input type.
 */
using ILNumerics.Accelerator.Segmenter;
using System;
using System.Runtime.InteropServices;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Implements conversion of integer types into floating point types.
    /// </summary>
    public class ToFloatNode<T> : UnaryNode
    {

        public ToFloatNode(BaseNode A) : base("ToFloat", typeof(T), A)
        {
            // E.g. ToFloatNode<int> throws here, while ToFloatNode<float> passes and gets
            // InputType int below.
            if (!(this is ToFloatNode<double>) && !(this is ToFloatNode<float>))
            {
                throw new ArgumentException("The conversion ToFloatNode may only be used to convert arrays of [u]Int32 or [u]Int64 element types to floating point numeric array types of corresponding element size.");
            }
            switch (Marshal.SizeOf<T>())
            {
                case 4:
                    InputType = typeof(int);
                    break;
                case 8:
                    InputType = typeof(long);
                    break;
            }
        }

        protected ToFloatNode(ToFloatNode<T> source) : base(source) { }

        internal ToFloatNode(Segmenter.AST.ToFloatNode<T> source, params BaseNode[] children) : base(name: "ToFloat",
                                                                                                     type: typeof(T),
                                                                                                     A: children[0])
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new ToFloatNode<T>(this);
        }

        /// <inheritdoc />
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0)
            {
                switch (composer.Kind)
                {
                    case SegmentKernelKind.Scalar:
                        // Casts using the CLR type name, e.g. "(Double)(x)" for T double.
                        return composer.Compose("(" + this.Type.Name + ")({0})", varInName);

                    case SegmentKernelKind.Legacy:
                        throw new NotImplementedException("Core.ToFloatNode.GetComputationExpression|Legacy is not implemented.");
                    case SegmentKernelKind.CLR:
                        // Both CLR branches convert to float or double, matching T.
                        CodeExpression defAction = new CompoundExpression(typeof(T) == typeof(double) ? "Vector.ConvertToDouble({0})" : "Vector.ConvertToSingle({0})", varInName as CodeExpression);
                        // The vector conversion is chosen when the vector length differs from 1;
                        // otherwise a plain C# cast to float or double is emitted.
                        CodeExpression elseAction = new CompoundExpression(typeof(T) == typeof(double) ? "(double)({0})" : "(float)({0})", varInName as CodeExpression);
                        ConditionalExpression ifelse = new ConditionalExpression(defAction, elseAction, new IsVectorLenUnequalCondition(1));

                        return composer.Compose("{0}", ifelse as T1);


                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:

                        // GPU and CPU text uses convert_double or convert_float. The vector form
                        // places a VectorLiteral between the function name and the parenthesis;
                        // the length-1 form does not.
                        CodeExpression defActionc = new CompoundExpression((typeof(T) == typeof(double) ? "convert_double" : "convert_float") + "{1}({0})", varInName as CodeExpression, new VectorLiteral("", false, true));
                        CodeExpression elseActionc = new CompoundExpression((typeof(T) == typeof(double) ? "convert_double" : "convert_float") + "({0})", varInName as CodeExpression);
                        ConditionalExpression ifelsec = new ConditionalExpression(defActionc, elseActionc, new IsVectorLenUnequalCondition(1));

                        return composer.Compose("{0}", ifelsec as T1);

                }
            }
            // Other output indices, and kernel kinds not handled above such as SetSize, return the
            // input unchanged.
            return varInName;
        }

        /// <inheritdoc />
        public override bool IsTypePreserving
        {
            get { return false; }
        }
        #endregion

    }
}
