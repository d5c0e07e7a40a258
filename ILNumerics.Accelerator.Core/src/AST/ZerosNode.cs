/*
 * ZerosNode<T> stands for an array of element type T whose elements are all zero, described only
 * by a SizeDefinition, so no data is held. For each kernel kind it gives code generators a zero:
 * the literal "0" for scalar kernels, a zeros<T>(size) call for legacy code, and variable
 * declarations set to zero for CLR, CPU and GPU kernels. Instances are built directly, copied
 * through Clone, or converted from a segmenter node by AsCoreAST, which finds this type by name
 * and passes the converted children.
 */
using ILNumerics.Accelerator.Segmenter.AST;
using ILNumerics.Accelerator.Types;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using CodeTypeReferenceExpression = System.CodeDom.CodeTypeReferenceExpression;
using TypeConverter = ILNumerics.Core.TypeConverter;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Represents a virtually constant array filled with zeros.
    /// </summary>
    public class ZerosNode<T> : ConstantArray {

        #region Forward ConstantArray constructors

        /// <summary>
        /// The name "Zeros" and typeof(T) are fixed, so instances differ only in their size.
        /// </summary>
        public ZerosNode(SizeDefinition size)
            : base("Zeros", typeof(T), size)
        { }

        #endregion

        #region Copy Constructor 

        protected ZerosNode(ZerosNode<T> source) : base(source)
        { }

        #endregion 

        #region Constructor for segmenter AST

        /// <summary>
        /// Constructor for conversion from <see cref="ILNumerics.Accelerator.Segmenter.AST.BaseNode"/>'s.
        /// </summary>
        /// <param name="source">The source to convert from.</param>
        /// <param name="children">Children to use with the copy. Has to fit exactly in number, 
        /// order and <see cref="Segmenter.AST.BaseNode.ReturnTypes"/> of the 
        /// children of the <paramref name="source"/>.</param>
        internal ZerosNode(ILNumerics.Accelerator.Segmenter.AST.ZerosNode<T> source,
            params BaseNode[] children) :
            base("Zeros",typeof(T), children?[0] as SizeDefinition)
        {
            // Only children[0] is used, as the size; if children is null or its first entry is not
            // a SizeDefinition, the base gets a null size.
            this.Tag = source.Tag;
        }

        #endregion

        #region Clone 

        public override BaseNode Clone() {
            // Using the copy constructor keeps the clone a ZerosNode<T>, so trees copied by
            // WithNewLeaf and AsNewRoot still produce zero code.
            return new ZerosNode<T>(this);
        }
            
        #endregion

        #region GetComputationExpression 

        /// <inheritdoc/>
        internal override string GetComputationExpression(SegmentKernelKind kind, object[] parameters) {
            switch (kind) {
                case SegmentKernelKind.Scalar:
                    // virtual scalar
                    return "0";
                // With T = double this gives "zeros<Double>(" followed by the text from
                // Size.GetValue(true) and ")".
                case SegmentKernelKind.Legacy:
                    // constant array scalar
                    return string.Format("zeros<{0}>({1})", this.Type.Name, this.Size.GetValue(true));
                // CLR and every kind not listed fall back to the ConstantArray base.
                case SegmentKernelKind.CLR:
                    return base.GetComputationExpression(kind,parameters);
                default:
                    return base.GetComputationExpression(kind, parameters);
            }
        }

        #endregion

        #region GetValuesForIndex 

        /// <inheritdoc/>
        internal override CodeExpression GetValuesForIndex(SegmentKernelKind kind, uint v) {
            switch (kind) {
                // The variable name is lower-cased, and the placeholders after it are filled in by
                // CompoundUnrolledCode.
                case SegmentKernelKind.CLR: {
                        string scalartype = this.Type.Name;
                        BaseNode myvarinfo = this.GetVariableInfo();
                        CodeExpression vect128len = new VectorLiteral();
                        var codeline0 = new CompoundUnrolledCode(
                            "Vector<" + scalartype + "> " + myvarinfo.GetVariableName().ToLower() + "_{1}_{0} = Vector<" + scalartype + ">.Zero;",
                            vect128len);
                        CodeExpression scalarlen = new VectorLiteral();
                        var codeline1 = new CompoundUnrolledCode(
                            scalartype + " " + myvarinfo.GetVariableName().ToLower() + "_{1}_{0} = 0;",
                            scalarlen);
                        // Two declarations are prepared, a Vector<T> set to Vector<T>.Zero and a
                        // plain scalar set to 0. IsVectorizingCondition picks one of them when the
                        // code is generated.
                        return new ConditionalExpression(
                                codeline0,
                                codeline1,
                                new IsVectorizingCondition());
                    }
                case SegmentKernelKind.CPU:
                case SegmentKernelKind.GPU: {
                        // The zero is cast to the same type text as the declaration, including
                        // whatever {1} appends, so both sides match.
                        string scalartype = Core.Helper.MapCLR2OCLScalarType(this.Type.Name);
                        BaseNode myvarinfo = this.GetVariableInfo();
                        var codeline = new CompoundUnrolledCode(
                            scalartype + "{1} " + myvarinfo.GetVariableName().ToLower() + "_{2}_{0} = ("+scalartype+"{1})0;",
                            new VectorLiteral(ignoreForSimd: true), 
                            new VectorLiteral());
                        return codeline;
                    }
            }
            // Scalar, Legacy and the other kinds get null here.
            return null;
        }

        #endregion

    }
}
