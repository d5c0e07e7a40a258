/*
 * Converts float or double elements to integer types of matching byte size. It produces both the
 * conversion expression and the type name used in declarations for each kernel kind. The
 * constructor accepts only int, long, uint and ulong as T and picks the input type by size: 4
 * bytes reads float, 8 bytes reads double. Both generator methods derive their type designator
 * from T the same way, so declaration and conversion agree; Legacy and other kinds without a case
 * are not translated.
 */
using ILNumerics.Accelerator.Segmenter;
using System;
using System.Runtime.InteropServices;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Implements conversion of double and float component types into integer types
    /// </summary>
    public class ToIntegerNode<T> : UnaryNode
    {

        public ToIntegerNode(BaseNode A) : base("ToInteger", typeof(T), A)
        {
            // E.g. ToIntegerNode<short> throws, while ToIntegerNode<uint> passes and gets
            // InputType float.
            if (!(this is ToIntegerNode<int>) && !(this is ToIntegerNode<long>) && !(this is ToIntegerNode<uint>) && !(this is ToIntegerNode<ulong>))
            {
                throw new ArgumentException("The conversion ToIntegerNode may only be used to convert arrays of double or float element types to corresponding integer array types.");
            }
            switch (Marshal.SizeOf<T>())
            {
                case 4:
                    InputType = typeof(float);
                    break;
                case 8:
                    InputType = typeof(double);
                    break;
            }

        }

        protected ToIntegerNode(ToIntegerNode<T> source) : base(source) { }


        internal ToIntegerNode(Segmenter.AST.ToIntegerNode<T> source, params BaseNode[] children) : base(name: "ToInteger",
                                                                                                         type: typeof(T),
                                                                                                         A: children[0])
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new ToIntegerNode<T>(this);
        }

        /// <inheritdoc />
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0)
            {
                bool unsigned = typeof(T) == typeof(uint) || typeof(T) == typeof(ulong);
                bool int64 = typeof(T) == typeof(ulong) || typeof(T) == typeof(long);
                // E.g. T ulong gives "ulong" and "Vector.ConvertToUInt64", and T int gives "int"
                // and "Vector.ConvertToInt32".
                string designator = (unsigned ? "u" : "") + (int64 ? "long" : "int");
                string designatorclr = "Vector.ConvertTo" + (unsigned ? "U" : "") + (int64 ? "Int64" : "Int32");
                switch (composer.Kind)
                {

                    case SegmentKernelKind.Scalar:
                        return composer.Compose("(" + designator + ")({0})", varInName);
    

                    case SegmentKernelKind.CLR:
                        // CLR text uses the vector conversion when the vector length differs from
                        // 1, and a C# cast such as "(uint)(x)" otherwise.
                        CodeExpression defAction = new CompoundExpression(designatorclr +"({0})", varInName as CodeExpression);
                        CodeExpression elseAction = new CompoundExpression("(" + designator + ")({0})", varInName as CodeExpression);
                        ConditionalExpression ifelse = new ConditionalExpression(defAction, elseAction, new IsVectorLenUnequalCondition(1));

                        return composer.Compose("{0}", ifelse as T1);


                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:

                        // GPU and CPU text calls convert_ followed by the designator. Only the
                        // vector form adds a VectorLiteral before the parenthesis, e.g.
                        // "convert_long(x)" for length 1.
                        CodeExpression defActionc = new CompoundExpression("convert_" + designator + "{1}({0})", varInName as CodeExpression, new VectorLiteral("", false, true));
                        CodeExpression elseActionc = new CompoundExpression("convert_" + designator + "({0})", varInName as CodeExpression);
                        ConditionalExpression ifelsec = new ConditionalExpression(defActionc, elseActionc, new IsVectorLenUnequalCondition(1));

                        return composer.Compose("{0}", ifelsec as T1);

                }
            }
            // Legacy, SetSize and any output index other than 0 leave the input expression
            // unchanged.
            return varInName;
        }

        /// <inheritdoc />
        public override T1 GetTypeDeclarationExpression<T1>(Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0)
            {
                bool unsigned = typeof(T) == typeof(uint) || typeof(T) == typeof(ulong);
                bool int64 = typeof(T) == typeof(ulong) || typeof(T) == typeof(long);
                string designator = (unsigned ? "u" : "") + (int64 ? "long" : "int");
                // E.g. T long gives "long" for scalar code and "Vector<Int64>" for CLR vector
                // code.
                string designatorclr = "Vector<" + (unsigned ? "U" : "") + (int64 ? "Int64" : "Int32") + ">";
                switch (composer.Kind)
                {

                    case SegmentKernelKind.Scalar:
                        return composer.Compose("{0}", new CodeLiteral(designator ?? "") as T1);


                    case SegmentKernelKind.CLR:
                        CodeExpression defAction = new CodeLiteral(designatorclr ?? "");
                        CodeExpression elseAction = new CodeLiteral(designator ?? "");
                        ConditionalExpression ifelse = new ConditionalExpression(defAction, elseAction, new IsVectorLenUnequalCondition(1));

                        // CLR declarations choose between the Vector<> type and the scalar keyword
                        // by vector length, with a trailing space after the chosen type.
                        return composer.Compose("{0} ", ifelse as T1);


                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        // GPU and CPU declarations always append the VectorLiteral, with no
                        // length-1 alternative.
                        CodeExpression defActionc = new CompoundExpression(designator + "{0}", new VectorLiteral("", false, true));
                        return composer.Compose("{0} ", defActionc as T1);

                }
            }
            // Output indices other than 0, and kinds without a case, return the default of T1.
            return default(T1);
        }
        #endregion
    }
}
