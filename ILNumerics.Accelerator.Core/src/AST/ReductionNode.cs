/*
 * Base for reductions of one input along a fixed axis, optionally producing an index array as
 * Outputs[0]. GetOuterReductionExpression builds the per-element update code for each kernel kind.
 * Scalar kernels get a pass-through, CLR kernels System.Numerics.Vector selects and CPU and GPU
 * kernels OpenCL select calls. For SetSize it emits C code that shrinks the size descriptor along
 * the axis and registers an execution node. The comparison itself comes from
 * GetInnerReductionExpression, which selecting subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using static ILNumerics.Accelerator.Core.NamesMapper;

namespace ILNumerics.Accelerator.AST
{
    [DebuggerDisplay("{Name},{Axis}")]
    public abstract class ReductionNode : WorkingDimensionNode
    {
        public uint Axis { get; set; }
        internal int ASTIndex { get; set; }

        /// <summary>
        /// When set, the SetSize code forces the element count to 1 if the reduced length is not
        /// above 1. Example: size [5] with Axis 1 gives wdimLen 1, so the count stays 5 without the
        /// flag and becomes 1 with it.
        /// </summary>
        public bool ReductionDimIsOne { get; set; }

        public ReductionNode(string name, Type type, BaseNode A, uint axis, OutputArray I = null, bool reduceDimIsOne = false, bool isSplit = false) :
            base(name, type, 1, 1)
        {
            Children[0] = A;
            // Without an index array the output slot stays null, and every output check below
            // tests for that.
            if (I != null)
            {
                Outputs[0] = I;
                I.Parent = this;
            }
            Axis = axis;
            A.Parent = this;
            ReductionDimIsOne = reduceDimIsOne;
        }

        protected ReductionNode(ReductionNode source) : base(source)
        {
            Axis = source.Axis;
            // ASTIndex is not carried over to the clone.
            ReductionDimIsOne = source.ReductionDimIsOne;
        }

        public abstract string GetInitValueExpressionString(uint? outputIndex, SegmentKernelKind kernelKind);

        /// <summary>
        /// The comparison of new and old value for reductions that select (max, min); null for the others.
        /// </summary>
        public virtual T GetInnerReductionExpression<T>(T newValue, T oldValue, Composer<T> composer, bool inVectorizedSection, IList<T> auxExpressions) where T : class /*CodeExpression*/ { return default(T); }
        /// <summary>
        /// auxExpressions slots, as used below: [0] receives the index reset in scalar kernels and
        /// supplies the candidate value in CPU and GPU kernels, [1] holds the candidate index and
        /// [2] the running index.
        /// </summary>
        public virtual T GetOuterReductionExpression<T>(T newValueExpr, T oldValueExpr, Composer<T> composer, bool inVectorizedSection, IList<T> auxExpressions) where T : class /*CodeExpression*/
        {
            switch (composer.Kind)
            {
                case SegmentKernelKind.Scalar:
                    // Scalar kernels need no comparison: the value passes through, and aux slot 0
                    // receives code that resets the index variable to 0, or empty code when there
                    // is no index output.
                    if (auxExpressions != null)
                        if (Outputs.Length > 0 && Outputs[0] != null)
                        {
                            var outp = Outputs[0].GetVariableName().ToLower();
                            auxExpressions[0] = composer.Compose(outp + " = 0;", default(T), null);
                        }
                        else
                        {
                            auxExpressions[0] = composer.Compose(string.Empty, null, null);
                        }
                    return composer.Compose("{0}", newValueExpr, null);
                case SegmentKernelKind.CLR:
                    {
                        // Two predicates are needed. The vectorized one is applied as a function
                        // to vectors and yields a mask, while the other is placed between the
                        // operands as an infix operator in the scalar fallback.
                        var Predicate = GetInnerReductionExpression(newValueExpr, oldValueExpr, composer, inVectorizedSection: true, auxExpressions);
                        var PredicateOrig = GetInnerReductionExpression(newValueExpr, oldValueExpr, composer, inVectorizedSection: false, auxExpressions);
                        var Statements =
                            new List<CodeExpression>();
                        // The doubled braces are inserted as-is by the interpolations below, so
                        // the templates keep them escaped next to their own numbered slots.
                        string cmpResName = GetVariableName().ToLower() + "_tmp_{{0}}";
                        var newCodeLines = new CompoundExpression($"var {cmpResName} = {{0}}({{1}},{{2}});",
                            Predicate as CodeExpression,
                            newValueExpr as CodeExpression,
                            oldValueExpr as CodeExpression);
                        // Keeps the new value in lanes where the mask is true and the old value
                        // elsewhere. The index select reuses the same mask, so the order of the
                        // two selects does not matter.
                        var consOut = new CompoundExpression($"{{1}} = Vector.ConditionalSelect({cmpResName}, {{0}}, {{1}});",
                            newValueExpr as CodeExpression, 
                            oldValueExpr as CodeExpression);
                        if (Enumerable.Count(Outputs) > 0 && Outputs[0] != null)
                        {
                            var predResIdx = auxExpressions[1] as CodeExpression;
                            var predResLast = auxExpressions[2] as CodeExpression;
                            var consIdx = new CompoundExpression($"{{1}} = Vector.ConditionalSelect({cmpResName}, {{0}}, {{1}});",
                                predResIdx, predResLast);
                            newCodeLines = new CompoundExpression(null, newCodeLines, consOut, consIdx);
                        }
                        else
                        {
                            newCodeLines = new CompoundExpression(null, newCodeLines, consOut);
                        }

                        CodeExpression consNoVec = null;
                        // Scalar fallback: replaces the running value when the predicate holds
                        // between the new and the old value.
                        consNoVec = new CompoundExpression($"if ({{0}} {{1}} {{2}}) {{2}} = {{0}};", 
                            newValueExpr as CodeExpression, 
                            PredicateOrig as CodeExpression, 
                            oldValueExpr as CodeExpression);

                        if (Enumerable.Count(Outputs) > 0 && Outputs[0] != null)
                        {
                            var consIdxNoVec = new CompoundExpression($"if ({{0}} {{1}} {{2}}) {{3}} = {{4}};", 
                                newValueExpr as CodeExpression, 
                                PredicateOrig as CodeExpression, 
                                oldValueExpr as CodeExpression, 
                                auxExpressions[2] as CodeExpression, 
                                auxExpressions[1] as CodeExpression);
                            // The index update comes first because both updates test the same
                            // comparison against the old value. After the value update, a strict
                            // comparison would fail and the index would not change.
                            consNoVec = new CompoundExpression(null, consIdxNoVec, consNoVec);
                        }

                        // The vector form applies when the vector length differs from 1 and the
                        // scalar form otherwise; outside vectorized sections only the scalar form
                        // is emitted.
                        var cons = inVectorizedSection ? 
                            new ConditionalExpression(newCodeLines, consNoVec, new IsVectorLenUnequalCondition(1)) : 
                            consNoVec;

                        return cons as T;
                    }                    
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    {
                        var Statements = new List<CodeExpression>();
                        // The cast requires auxExpressions to be a List<CodeExpression>. Slot 0
                        // supplies the value taken where the comparison holds.
                        var auxList = auxExpressions as List<CodeExpression>;
                        CodeExpression selectMask = auxList[0];

                        CodeExpression cmpType;
                        // In OpenCL a vector comparison yields a vector of signed integer lanes
                        // and a scalar comparison an int, so the temporary takes the matching
                        // type.
                        if (inVectorizedSection)
                            cmpType = new LogicalRelationalVectorType(Helper.MapCLR2OCLScalarType(Type.Name));
                        else
                            cmpType = new CodeLiteral("int");

                        string cmpResName = GetVariableName().ToLower() + "_tmp_{{0}}";
                        Statements.Add(new CompoundExpression($"{{0}} {cmpResName} = {{1}};",
                            cmpType,
                            newValueExpr as CodeExpression));

                        CodeExpression valueType;
                        if (inVectorizedSection)
                            valueType = new VectorLiteral(Helper.MapCLR2OCLScalarType(Type.Name) + "{0}", true, true, false);
                        else
                            valueType = new CodeLiteral($"{Helper.MapCLR2OCLScalarType(Type.Name)}");

                        CodeExpression selectType;
                        if (inVectorizedSection)
                            selectType = new VectorLiteral(typeNameForSelectValueOpenCL() + "{0}", true, true, false);
                        else
                            selectType = new CodeLiteral(typeNameForSelectValueOpenCL());

                        // OpenCL select(a, b, c) picks b where c holds. For vectors it tests the
                        // most significant bit of each lane of c, which must be an integer type as
                        // wide as the element, hence the cast to the type from
                        // typeNameForSelectValueOpenCL.
                        Statements.Add(new CompoundExpression($"{{0}} = select(({{1}}){{0}}, {{2}}, ({{3}}) {cmpResName});\r\n",
                            oldValueExpr as CodeExpression,
                            valueType,
                            selectMask,
                            selectType));

                        if (Enumerable.Count(Outputs) > 0 && Outputs[0] != null)
                        {
                            CodeExpression idxOut = auxList[2];
                            CodeExpression idxNew = auxList[1];
                            CodeExpression idxVecType;
                            if (inVectorizedSection)
                                idxVecType = new VectorLiteral("", false, true, false);
                            else
                                idxVecType = new CodeLiteral("");
                            // Index values are long, so the comparison result is cast to long,
                            // with the vector width suffix in vectorized sections, before the new
                            // index is selected.
                            Statements.Add(new CompoundExpression($"{{0}} = select({{0}}, {{2}}, (long{{1}}){cmpResName});\r\n",
                                idxOut,
                                idxVecType,
                                idxNew));
                        }
                        return (new CompoundExpression(null, Statements.ToArray())) as T;
                    }
                case SegmentKernelKind.SetSize:
                    // Here T must be string: newValueExpr carries the name of the size descriptor
                    // array, and the generated code is returned as text.
                    string pname = newValueExpr as string;
                    System.Text.StringBuilder code = new System.Text.StringBuilder();
                    code.AppendLine("nsDims = 0;");
                    // Counts the non-singleton dimensions before the reduction changes the
                    // descriptor.
                    code.AppendLine($"for (int i = 0; i < *{pname}; i++) if ({pname}[3+i] != 1) nsDims++;");
                    code.AppendLine($"if (scalar && {pname}[1] != 1) {{ scalar = false; }};");
                    // Example: for size [3,4] with Axis 1, wdimLen is 4, the element count 12
                    // becomes 3 and dimension 1 becomes 1. An Axis at or beyond the dimension
                    // count gives wdimLen 1 and no change.
                    code.AppendLine($"wdimLen = *{pname} > {Axis} ? {pname}[3 + {Axis}] : 1;");
                    code.AppendLine($"if (wdimLen > 1) {{");
                    code.AppendLine($"{pname}[1] /= wdimLen;");
                    code.AppendLine($"{pname}[3 + {Axis}] = 1;");
                    if (ReductionDimIsOne)
                    {
                        code.AppendLine($"}} else {{ {pname}[1] = 1;");
                        code.AppendLine($"{pname}[3 + {Axis}] = 1;");
                    }
                    code.AppendLine($"}}");
                    // Registers an execution node whose output size and global range are the
                    // reduced element count and whose work size is the reduced length. nsDims,
                    // scalar and broadcasting are variables of the surrounding generated code.
                    code.AppendLine($"context.{Map("Nodes")}.Add(new {Map("ExecutionContext.Node")}() {{");
                    code.AppendLine($"{Map("OutSize")} = {pname}[1],");
                    code.AppendLine($"{Map("WorkSize")} = wdimLen,");
                    code.AppendLine($"{Map("IsScalar")} = scalar,");
                    code.AppendLine($"{Map("IsBroadcasting")} = broadcasting,");
                    code.AppendLine($"{Map("NonSingletonDims")} = nsDims,");
                    code.AppendLine($"{Map("GRange")} = {pname}[1],");
                    code.AppendLine($"{Map("Index")} = {Axis},");
                    code.AppendLine($"AstID = {ID}");
                    code.AppendLine($"}});");
                    return code.ToString() as T;
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Maps the element type to the integer type OpenCL select needs for its mask. 8-bit types
        /// map to char.
        /// </summary>
        private string typeNameForSelectValueOpenCL()
        {
            switch ((Type.Name.ToLower()))
            {
                case "double":
                case "uint64":
                case "long":
                case "int64":
                    return $"long";
                case "single":
                case "uint32":
                case "float":
                case "int32":
                case "int":
                    return $"int";
                case "ushort":
                case "uint16":
                case "short":
                case "int16":
                    return $"short";
                case "byte":
                case "sbyte":
                    return $"char";

                // Any other type name, such as Boolean, throws.
                default:
                    throw new NotSupportedException($"Element type '{Type.Name}' is not supported in this context yet.");
            }
        }

        public override string GetCostExpression(DeviceTypes deviceCategory)
        {
            return "1";
        }

        public override int GetComplexity()
        {
            // The large constant makes a reduction weigh far more than an elementwise binary node,
            // which adds 1.
            return base.GetComplexity() + 100;
        }

        public override string getIdentifier()
        {
            // Example: a double node named "Sum" over x along axis 1 with no index output gives
            // "<Double>sum(x,1,)".
            return $"<{Type.Name}>{Name.ToLower()}({Children[0].Identifier},{Axis},{(Outputs.Length > 0 && Outputs[0] != null ? Outputs[0].Identifier : "")})";
        }

        internal static CodeExpression gv<T>(BaseNode n, string initValue) where T : ISectionHandler
        {
            // Declares a variable named after the node and initialized with initValue. It is a
            // Vector<T> of the element type when the vector length differs from 1, and otherwise
            // the plain element type cast from initValue.
            CompoundExpression gvDef = new CompoundExpression(n.GetVariableName().ToLower() + "_{0}_{{0}}",
                new VectorLiteral("", false));
            ConditionalExpression gv =
                new ConditionalExpression(
                    new CompoundUnrolledCode($"{{1}} {{2}} = new {{1}}({initValue});\r\n",
                        new CodeLiteral($"Vector<{n.Type.Name}>"),
                        gvDef
                    ),
                    new CompoundUnrolledCode($"{{1}} {{2}} =  ({{1}})({initValue});\r\n",
                        new CodeLiteral($"{n.Type.Name}"),
                        gvDef
                    ), new IsVectorLenUnequalCondition(1));
            return gv;
        }
    }
}
