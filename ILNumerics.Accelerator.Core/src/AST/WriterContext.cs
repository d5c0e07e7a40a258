using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Core;

namespace ILNumerics.Accelerator.AST
{
    public class WriterContext : ISegmentGlobalIndexProvider
    {
#pragma warning disable CS0169 // field never used

        // temp test setting
        public const bool InlineScalarFunction = false;

        internal int NodeCount { get; set; }

        private string m_segmentName;
        internal int m_currentReductionLevel;

        public uint? ID { get; set; }
        public string SegmentName
        {
            get { return m_segmentName; }
            set { m_segmentName = value; }
        }
        /// <summary>
        /// The segments are written into namespace ILNumerics.&lt;SegmentBaseNamespace&gt;.S&lt;n&gt;; a base starting
        /// with "ILNumerics." would make "ILNumerics" inside it name ILNumerics.ILNumerics.
        /// </summary>
        public string SegmentBaseNamespace { get; set; } = "Segments";
        /// <summary>
        /// List of working dimension keys in the AST. first entry is the global working dimension. Dynamic
        /// working dimensions are registered on demand. Dynamic reduction dimensions (index 1,...)
        /// are placeholders which are to be replaced with actual working dimension keys
        /// when evaluating the AST.
        /// </summary>
        public IList<WorkingDimension> WorkingDimensions { get; set; }
        /// <summary>
        /// Index of the dimension to split a parallel workload into two segments running dimensions [0..SplitDim)
        /// and [SplitDim,..). (Not to be confused with WorkingDimension keys.)
        /// </summary>
        internal int SplitDim { get; set; }
        /// <summary>
        /// Target Framework Moniker for compilation of the generated source. This allows to incorporate 
        /// features of the TFM when compiling the source code at runtime.
        /// </summary>
        internal string TFM { get; set; }
        /// <summary>
        /// Map CLR scalar types to OCL types required for compiling SIMD kernels.
        /// </summary>
        /// <param name="clrType"></param>
        /// <returns>String of type.</returns>
        internal string MapScalarType(string clrType)
        {
            // The CLR writer keeps CLR type names as they are, and every other writer gets the
            // OpenCL scalar name.
            if (Writer is CLRWriter)
            {
                return clrType;
            }
            else
            {
                return Helper.MapCLR2OCLScalarType(clrType);
            }
        }
        /// <summary>
        /// When generating debug output, this property might be set to the Type of the node.These types can then profit 
        /// from special treatment (e.g. not being vectorized). In case the writer is not in debug mode, DebugSoloNodeType 
        /// is null.
        /// </summary>
        public Type DebugSoloNodeType { get; internal set; }

        public bool GenerateTestAdapter { get; set; }
        public uint RecursionLevel { get; set; }
        public List<InputArray> GlobalInputs { get; }
        public List<DataNode> GlobalOutputs { get; }
        public List<ScalarVariable> GlobalScalarVariables { get; }
        public List<ScalarConstant> GlobalScalarConstants { get; }
        internal List<GeneratorNode> GlobalGeneratorArray { get; }
        public ReturnArray ReturnValue { get; set; }
        public Stack<string> EndGlobalSection { get; set; }
        public string SetSizeFunctionName { get; internal set; }
        public Stack<string> BeginGlobalSection { get; set; }
        public string ScalarFunctionName { get; set; }
        public string ReturnInfoBSDName
        {
            // Dereferences GlobalOutputs[0], so it throws until at least one global output has
            // been registered.
            get { return "bsd" + GlobalOutputs[0].GetVariableName().ToLower(); }
        }

        /// <summary>
        /// All collections start empty, and SplitDim -1 means no split dimension has been chosen.
        /// The target framework defaults to NETSTANDARD2_1, so TargetsNETFW() is false until TFM is
        /// set to "NET461".
        /// </summary>
        public WriterContext(IVisitor writer)
        {
            Writer = writer;
            RecursionLevel = 0;
            GlobalInputs = new List<InputArray>();
            GlobalOutputs = new List<DataNode>();
            GlobalScalarVariables = new List<ScalarVariable>();
            GlobalScalarConstants = new List<ScalarConstant>();
            GlobalGeneratorArray = new List<GeneratorNode>();
            EndGlobalSection = new Stack<string>();
            BeginGlobalSection = new Stack<string>();
            WorkingDimensions = new List<WorkingDimension>();
            SplitDim = -1;
            TFM = "NETSTANDARD2_1"; // default is (pure) NETSTANDARD
            DebugSoloNodeType = null;
        }

        /// <summary>
        /// Chains to the base constructor first, so the collections and defaults exist before the
        /// name, split and hook settings are applied.
        /// </summary>
        public WriterContext(IVisitor writer, string SegmentName, int SplitDim, bool GenerateHooks, bool PrintKernelParameters_State2) : this(writer)
        {
            m_segmentName = SegmentName;
            this.SplitDim = SplitDim;
            this.GenerateHooks = GenerateHooks;
            this.PrintKernelParameters_State2 = PrintKernelParameters_State2;
        }

        internal int GetReductionLevel()
        {
            return m_currentReductionLevel;
        }

        /// <summary>
        /// Exact string comparison, so any other moniker, including other .NET Framework versions,
        /// counts as not targeting the .NET Framework.
        /// </summary>
        internal bool TargetsNETFW() => TFM == "NET461";

        public uint SegmentBinaryCount { get; internal set; }
        public uint BinaryCount { get; internal set; }
        public int VerbosityLevel { get; internal set; }
        public bool GenerateHooks { get; set; }
        public bool PrintKernelParameters_State2 { get; set; }
        public IVisitor Writer { get; set; }
        public IList<CodeExpression> BSDDeclarations { get; internal set; }
        public string CLRPTDef { get; internal set; }
        public string RunDef { get; internal set; }
        public string BaseRunOverride { get; internal set; }
        public CompilerSettings UserCodeSettings { get; internal set; }
        /// <summary>
        /// These three pass through to UserCodeSettings and throw while it has not been assigned.
        /// </summary>
        public bool DebugBreakInKernels => UserCodeSettings.DebugBreakInCLRKernels; 
        public bool ProfilingEnabled => UserCodeSettings.ProfilingEnabled;
        public bool BinLoggingEnabled => UserCodeSettings.BinLoggingEnabled;
    }
}
