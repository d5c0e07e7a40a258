/*
 * Generates code for a node that produces an evenly spaced sequence along one axis. Start, end and
 * step are held as the three children of its size definition. For scalar kernels
 * GetComputationExpression emits the start value, for legacy kernels an arange call, and for
 * SetSize kernels code that fills the output dimensions. For CLR, GPU and CPU kernels, an index
 * variable (the upper-cased variable name plus "ID") is declared by
 * GetIndexInitializationExpression and set from loop indices on entering a working dimension or on
 * index increments. It is then advanced each iteration by the stride variable that
 * GetInitStrideExpression declares. Step and start terms are dropped from generated code when
 * their text is "1" or "0".
 */
using System;
using System.Linq;
using System.Text;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Segmenter.AST;
using ILNumerics.Core.Runtime;
using BaseNode = ILNumerics.Accelerator.AST.BaseNode;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Creates a linear spaced sequence vetor generator within the chunked output.
    /// </summary>
    /// <typeparam name="T">value type used in the output</typeparam>
    public class ArangeNode<T> : GeneratorNode {
        private const string DIVISORPOSTFIX = "sr";
        private const string MODULOPOSTFIX = "md";
        #region Constructors

        #region constructors for start, end, [step], axis

        /// <summary>
        /// Start, End and Step read size children 0, 1 and 2 as parameter text, so the size
        /// definition must hold three parameters whenever these are used; both public constructors
        /// guarantee that by adding a constant step of 1 when none is given.
        /// </summary>
        private string Start { get { return (Size.Children[0] as Parameter).GetValue(false).ToString(); } }
        private string End { get { return (Size.Children[1] as Parameter).GetValue(false).ToString(); } }
        private string Step { get { return (Size.Children[2] as Parameter).GetValue(false).ToString(); } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="start">Start value of the sequence.</param>
        /// <param name="end">End value of the sequence.</param>
        /// <param name="axis">The axis along which the sequence is generated.</param>
        /// <remarks>The step between two subsequent values is 1.</remarks>
        public ArangeNode(Parameter start, Parameter end, int? axis = null)
            : base("Arange",
                  typeof(T), new SizeDefinition(new Parameter[] { start, end, new ScalarConstant(typeof(T), typeof(T), "1") }), axis) {
        }
        #endregion

        #region constructors for start, end, step, axis
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="start">Start value of the sequence.</param>
        /// <param name="end">End value of the sequence.</param>
        /// <param name="step">Step between two subsequent values in the generated sequence.</param>
        /// <param name="axis">The axis along which the sequence is generated.</param>
        public ArangeNode(Parameter start, Parameter end, Parameter step, int? axis = null)
            : base("Arange",
                  typeof(T), new SizeDefinition(start, end, step), axis) {
        }
        #endregion

        #region constructors for cloning
        /// <summary>
        /// Constructor. Not public -- allowed to be used internally only.
        /// </summary>
        /// <param name="source">The node to be cloned.</param>
        protected ArangeNode(ArangeNode<T> source) : base(source) {
        }

        /// <summary>
        /// Internal constructor. Creates the node from a segmenter node.
        /// </summary>
        /// <param name="source">The segmenter node.</param>
        /// <param name="children">Start, end and optional step.</param>
        internal ArangeNode(Segmenter.AST.ArangeNode<T> source, params BaseNode[] children) 
            : base("Arange", typeof(T), SizeDefinition.From2or3Parameters(children,
                new ScalarConstant(typeof(T), typeof(T), "1")), source.Axis) {
            // The segmenter tag is carried over so the rebuilt node can still be matched to its
            // segmenter source.
            this.Tag = source.Tag;
        }
        #endregion
        #endregion

        #region Member overrides

        #region cloning
        /// <summary>
        /// Returns an identical copy of this instance.
        /// </summary>
        /// <returns>A (deep) clone of this node.</returns>
        public override BaseNode Clone() {
            return new ArangeNode<T>(this);
        }
        #endregion

        #region readers

        internal override string GetComputationExpression(SegmentKernelKind kind, object[] parameters) {
            switch (kind) {
                // A scalar result consists of the first element only, so the start value alone is
                // the result expression.
                case SegmentKernelKind.Scalar: return Start;
                case SegmentKernelKind.Legacy:
                    Type stepType = null;
                    // stepType is set only when the size has three children; with it, the generic
                    // call names a second type argument.
                    string sizeParams = GetSizeParameters4LegacyArangeCSharp(Size, ref stepType);
                    if (stepType == null)
                        return string.Format("arange<{0}>({1}, axis: {2})", Type.Name, sizeParams, Axis);
                    else
                        return string.Format("arange<{0},{1}>({2}, axis: {3})", Type.Name, stepType, sizeParams, Axis);
                // Emits statements that fill the dims array: dims[0] is the number of dimensions,
                // dims[1] the element count, dims[2] is zeroed and dims[3+i] holds each dimension
                // length.
                case SegmentKernelKind.SetSize:
                    StringBuilder sb = new StringBuilder();
                    string dims = parameters[0] as string;
                    // Without an axis the sequence goes along dimension 0. A non-negative axis k
                    // gives k+1 dimensions with the sequence in dimension k; for example, axis 1
                    // yields axis 2 and axindex 1.
                    int axis = 1; 
                    int axindex = 0;
                    if (Axis != null) {
                        if (Axis >=0) {
                            axis = (int)Axis + 1;
                            axindex = axis - 1;
                        } else {
                            // For a negative axis only the dimension count is raised to its
                            // magnitude plus one; axindex stays 0.
                            axis = Math.Abs((int)Axis) + 1;
                        }
                    }
                    else { axis = 1; }
                    // The count never drops below the context's minimum number of array
                    // dimensions.
                    sb.AppendLine(string.Format("{0}[0] = Math.Max({1},context.MinNumberOfArrayDimensions);", dims, axis));
                    // Element count is floor((end - start) / step) + 1. For example, start 0, end
                    // 10 and step 2 give floor(5) + 1 = 6; with step "1" the division is skipped.
                    if (Step.Trim() == "1") {
                        sb.AppendLine(dims + "[1]=(long)Math.Floor((double)(" + End + "- " + Start + "))+1;");
                    } else {
                        if (Step.Trim().StartsWith("-")) {
                            // The step is only inspected as text here, so only a literal with a
                            // leading minus sign is rejected at this point.
                            throw new NotImplementedException("Arange does not (yet) support negative step values!");
                        }
                        sb.AppendLine(dims + "[1]=(long)Math.Floor((double)(" + End + "- " + Start + ")/" + Step + ")+1;");
                    }
                    sb.AppendLine(dims + "[2] = 0;");
                    // All lengths start at 1, then the axis dimension receives the element count.
                    // For example, axis 1 and count 6 give lengths 1 and 6.
                    sb.AppendLine("for(int i=0;i<" + dims + "[0];i++)" + dims + "[3+i]=1;");
                    sb.AppendLine(string.Format("{0}[3+{1}]={2}[1];", dims, axindex, dims)); // <<-  'dims' [3+axIndex]
                    // Any count other than 1 makes the result non-scalar, which the surrounding
                    // generated code reads through the 'scalar' flag.
                    sb.AppendLine("if (scalar && " + dims + "[1] != 1) { scalar = false; };");
                    return sb.ToString();
                default: return base.GetComputationExpression(kind, parameters);
            }
        }

        /// <summary>
        /// Returns the argument list for the legacy arange call, or null without a size. Values
        /// have "v" replaced by "V" before use.
        /// </summary>
        public string GetSizeParameters4LegacyArangeCSharp(SizeDefinition size, ref Type stepType)
        {
            string gV(BaseNode p) { return (p as Parameter)?.GetValue(true)?.ToString()?.Replace("v", "V"); }
            if (size != null)
            {
                if (size.Children.Count() == 3)
                {
                    stepType = size.Children.ElementAt(1).Type;
                    // With three children the arguments are written as start, step, end (children
                    // 0, 2, 1), and the type of child 1 becomes stepType.
                    return gV(size.Children.ElementAt(0)) + "," + gV(size.Children.ElementAt(2)) + "," + gV(size.Children.ElementAt(1));
                }
                else
                {
                    stepType = null;
                    // With any other child count the whole size value is used as the argument text
                    // and no step type is reported.
                    return size.GetValue(true).ToString().Replace("v", "V");
                }
                

            }
            return null;
        }

        internal override CodeExpression GetIndexInitializationExpression(SegmentKernelKind kind) {
            switch (kind) {
                case SegmentKernelKind.CLR:
                    // CLR code always declares the index variable, initialized to 0. A stack
                    // buffer of vector length is added only when the surrounding code vectorizes;
                    // otherwise a comment literal is emitted instead.
                    return new CompoundExpression(Type.Name + " " + GetVariableName().ToUpper() + "ID = 0;\r\n{0}",
                        new ConditionalExpression(
                            new CompoundExpression("var V" + GetVariableName().ToUpper() + " = stackalloc " + Type.Name + "[{0}];",
                                new VectorLiteral("", false, false, true)),
                            new CodeLiteral("// Vector loader helper omitted."),
                            new IsVectorizingCondition()));
                case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                    // GPU and CPU code uses the OpenCL scalar type mapped from the CLR type name.
                    return new CodeLiteral(Core.Helper.MapCLR2OCLScalarType(Type.Name) + " " + GetVariableName().ToUpper() + "ID = 0;");
                default:
                    return base.GetIndexInitializationExpression(kind);
            }
        }

        internal override CodeExpression GetIndexIncrementationExpression(WriterContext context, SegmentKernelKind kind) {
            switch (kind) {
                case SegmentKernelKind.CLR: case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                    // When the node's axis equals the current dimension 'di', the index is
                    // recomputed as ind * step + start. For example, step 2 and start 5 give "ind
                    // * 2 + 5".
                    return new CompoundExpression(
                        "if ({0} == di) " + GetVariableName().ToUpper() + "ID = ind" + StepExpression + StartExpression + ";\r\n",
                        new AxisInfoExpression(Axis));
                default:
                    return base.GetIndexIncrementationExpression(context, kind);
            }
        }

        /// <summary>
        /// Yields " * step", or nothing when the step text is "1", keeping generated arithmetic
        /// minimal.
        /// </summary>
        private string StepExpression {
            get {
                string s = "";
                if (Step.Trim() != "1") {
                    s = " * " + Step;
                }
                return s;
            }
        }

        /// <summary>
        /// Yields " + start", or nothing when the start text is "0".
        /// </summary>
        private string StartExpression {
            get {
                string s = "";
                if (Start.Trim() != "0") {
                    s = " + " + Start;
                }
                return s;
            }
        }

        internal override CodeExpression EnterWorkingDimLoop(SegmentKernelKind kind, WriterContext context, WorkingDimension workingDimension) {
            if (kind == SegmentKernelKind.CPU || kind == SegmentKernelKind.GPU || kind == SegmentKernelKind.CLR) {
                uint wdIdx = workingDimension.Index;
                string idVar = GetVariableName().ToUpper() + "ID";
                string oclType = kind == SegmentKernelKind.CLR ? Type.Name : Core.Helper.MapCLR2OCLScalarType(Type.Name);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                // For working dimension 0 the braces are escaped twice because CompoundExpression
                // formats the string again to insert the axis expression, so "{{{{" ends up as a
                // single "{" in output code.
                if (wdIdx == 0) {
                    AxisInfoExpression cond = new AxisInfoExpression(Axis);
                    return new CompoundExpression(
                        string.Format("if (wdim0 == {{0}}) {{{{ {0} = ({1})i{2}{3}{4}; }}}}",
                            idVar, oclType, wdIdx, StepExpression, StartExpression), new CodeExpression[] { cond });
                } else {
                    // For higher working dimensions the assignment from loop index i<wdIdx> is
                    // emitted only when the axis matches that data dimension; otherwise an empty
                    // literal is used.
                    return new ConditionalExpression(
                        new CodeLiteral(string.Format("{0} = ({1})i{2}{3}{4};", idVar, oclType, wdIdx, this.StepExpression, StartExpression)),
                        new CodeLiteral(),
                        new ValueEqualsCondition(new AxisInfoExpression(Axis), new DataDimensionInfoExpression((int)wdIdx)));
                }
            }
            return base.EnterWorkingDimLoop(kind, context, workingDimension);
        }

        /// <summary>
        /// Builds unrolled code in which each element's value is its index, offset by the unrolled
        /// position times the stride variable of the recursion level, then multiplied by the step
        /// and shifted by the start.
        /// </summary>
        internal override CodeExpression GetValuesForIndex(SegmentKernelKind cPU, uint recLevel) {

            string cType = Core.Helper.MapCLR2OCLScalarType(Type.Name);
            string stride = "";
            if (Step.Trim() != "1") {
                stride = " * " + Step;
            }
            string offset = "";
            if (Start.Trim() != "0") {
                offset = " + " + Start;
            }
            // The recursion level is lowered by one, clamping at 0 so the unsigned value cannot
            // wrap.
            recLevel = (uint)(recLevel > 0 ? recLevel - 1 : 0);
            return new CompoundUnrolledCode(                
                cType + "{1} "+GetVariableName().ToLower()+"_{2}_{0} = OBSOLETEconvert_"+ cType + "{1}((((" +"long{1})({3}) )" + stride + offset + ");\r\n",
                    new VectorLiteral("", false, true, false),
                    new VectorLiteral("", false, false, false),
                    new VectorReplicateLiteral(string.Format("( {0}ID{1} + ({{{{0}}}} * {{1}} + {{0}}) * {2}str{3})",
                        GetVariableName().ToUpper(), recLevel, GetVariableName().ToLower(), recLevel),
                        ",", true, false, false, false, false));
        }

        /// <summary>
        /// Advances the index variable by the stride variable that GetInitStrideExpression
        /// declares, so the two must be used together.
        /// </summary>
        internal override CodeExpression GetIncreaseIterationVarExpression(SegmentKernelKind kind, WorkingDimension workingDimension) {
            switch (kind) {
                case SegmentKernelKind.CLR: case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                    return new CodeLiteral(GetVariableName().ToUpper() + "ID += " + GetVariableName().ToLower() + "uv;");
                default:
                    return base.GetIncreaseIterationVarExpression(kind, workingDimension);
            }
        }
        #endregion

        #region WorkingDimensionHelper (configuration)
        /// <inheritdoc />
        public override CodeExpression GetInitStrideExpression(SegmentKernelKind kind, WorkingDimension wd) {
            if (wd.Index == 0) {
                string uv = GetVariableName().ToLower();
                // For working dimension 0 the stride variable becomes step when the axis is that
                // dimension and 0 otherwise. For example, step 3 yields "(wdim0 == axis)?1 * 3:0",
                // so the index stays constant along other dimensions.
                return new CompoundExpression(
                    // vars are now declared globally, as wd is known to be dynamic at arange AST level
                    (kind == SegmentKernelKind.CLR ? Type.Name : Core.Helper.MapCLR2OCLScalarType(Type.Name)) + " " + uv + "uv = " + "(wdim0 == {0})?1" + StepExpression + ":0;",
                    new AxisInfoExpression(Axis)); // only used in first dim branch (else: static)
            }
            return base.GetInitStrideExpression(kind, wd);
        }

        #endregion
        #endregion
    }
}
