using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using ILNumerics.Accelerator.Core;
using ILNumerics.Core;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.Logging.Datasets;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Arrays.Linq;
using ILNumerics.Core.Arrays.Misc;
using ILNumerics.Core.ComputeLayer;
using ILNumerics.Core.ComputeLayer.OpenCL;
using ILNumerics.Core.DataProcessing;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Comparers;

using ILNumerics.Accelerator.Segmenter;

namespace ILNumerics.Accelerator.AST {
    public class CSharpSegmentWriter : SegmentWriterBase, IVisitor {

        public const string CONTEXTVARNAME = "context";
        public const string DEVICEVARNAME = "device";
        public const string DEVICEIDVARNAME = "deviceID";
        public const string DEVICEIDENTVARNAME = "deviceIdent";
        public const string DETERMINEDEVICEFUNCTIONNAME = "DetermineDevice";
        public const string GETCOSTFUNCTIONNAME = "GetCosts";
        public const string PREPAREDDEVICESBASENAME = "PreparedDevices";
        public const string PREPAREDDEVICEFUNCTIONNAME = "prepareDevice";
        public const string GETSOURCESFUNCTIONNAME = "getSources";
        public const string PREPAREDDEVICEVARNAME = "prepDev";
        public const string MAXBSDLENGTHVARNAME = "bsdLength";
        private const int PROFILE_SAMPLE_COUNT = 9;

        public string ScalarFunction { get; set; }
        public string SetSizeFunction { get; set; }
        public string DetermineDeviceFunction { get; set; }

        public Dictionary<ulong, DynamicKernel> Kernels { get; internal set; }

        public string RunFunction { get; set; }
        public string SubsegmentDefinitions { get; set; }
        public string ClassDefinition { get; set; }
        public string CLRKernelClassDefinition { get; set; }
        public string SegmentRunFunctionFullyQualifiedName { get; private set; }
        public string[] InvocationSyntaxArgumentListTags { get; internal set; }
        public string[] InvocationArgumentConversions { get; internal set; }
        public BaseNode[] InvocationArgumentListNodes { get; internal set; }
        public object SegmentGenericType { get; internal set; }
        public string TestAdapter { get; set; }
        public string Name { get { return "S" + ID.ToString(); } }
        public string BroadcastingSwitch { get; private set; }
        public string LegacyRunFunction { get; private set; }
        public string SegmentInfo4Name { get; private set; }

        protected StringBuilder RunBuilder { get; set; } = new StringBuilder();
        protected StringBuilder SubsegmentsBuilder { get; set; } = new StringBuilder();
        protected StringBuilder ClassBuilder { get; set; } = new StringBuilder();

        public CSharpSegmentWriter (Dictionary<ulong, DynamicKernel> kernels) {
            Kernels = kernels ?? new Dictionary<ulong, DynamicKernel>();
        }

        public void BeginVisit (WriterContext context, BaseNode node) {
            if (node is RootNode r) {
                ScalarFunction = CSharpScalarWriter.Create(context, r);
                SetSizeFunction = CSharpSetSizeWriter.Create (context, r);

                // create all OpenCL Kernels prior to CLR kernel creation:
                // (takes into account user specified number of dimensions)
                CreateAllSplitDims<OpenCLCPUWriter> (context, r, Kernels);
                CreateAllSplitDims<OpenCLGPUWriter> (context, r, Kernels);
                Dictionary<ulong, DynamicKernel> clrKernels = new Dictionary<ulong, DynamicKernel> ();
                CreateAllSplitDims<CLRWriter> (context, r, clrKernels);
                // create one generic set of definitions:
                CLRWriter.CreateCLRPTDef (context, clrKernels.First ().Value);
                CLRWriter.CreateRunDef (context, clrKernels.First ().Value);
                CLRWriter.CreateBaseRunOverride (context, clrKernels.First ().Value);
                foreach (var k in clrKernels)
                    Kernels[k.Key] = k.Value;
                CLRKernelClassDefinition = CLRWriter.GetKernelClassDefinition (context, r);
                DetermineDeviceFunction = getDetermineDeviceFunction(context, r);

                BroadcastingSwitch = createBroadcastSwitches (context, r);

                // create legacy code 
                LegacyRunFunction = CSharpLegacyWriter.Create (context, r);
                SegmentInfo4Name = CSharpLegacyWriter.CreateInfo (context, r);

                // create Run() signature 
                writeRunFunctionSignature (context, r);

                // declare and initialize execution context (input, output, scalars) 
                writeDeclInitExecContext (context, r, true, false);

                if (context.GlobalInputs.Count > 0 &&
                    r.Find<GeneratorNode>() == null) {
                    //scalar evaluation shortcut
                    writeScalarShortcut (context, r);
                }
                // create maps from global input names to variables in run() , illarrays for internal storage, segments for sub segments 
                writeDeclInitExecContext (context, r, false, true);

                // create map lookup kernel -> storage 
                writeRunStoreArguments (context, r);
            }
        }

        public void Visit (WriterContext context, BaseNode node) {

        }

        public void EndVisit (WriterContext context, BaseNode node) {
            if (node is RootNode r) {
                writeCloseRunFunction (context, r);
                RunFunction = RunBuilder.ToString ();

                CreateTestAdapter(context, r);

                //create one Segment class for each dimensionality used in split range by eliminating use of the split legacy support 
                WriteClassDefinition (context, r);
            }
        }


        private void writeScalarShortcut (WriterContext context, RootNode r) {
            string scalarFktInvoc = CSharpScalarWriter.Create (context, r, true);
            RunBuilder.AppendLine(scalarFktInvoc);
        }

        private void writeRunStoreArguments (WriterContext context, RootNode r) {
            RunBuilder.AppendLine ("var awaiter = SegmentAwaiter.Create<CLRKernel.CLRPTDef,CLRKernel.RunDef>(this,c);");
            RunBuilder.AppendLine ("awaiter.Context.InvocationIdent = invocIdent;");
            int arg = 0;

            foreach (var i in context.GlobalInputs) {
                RunBuilder.AppendLine ("awaiter.SetKernelArguments(s" + i.GetVariableName ().ToUpper() + ");");
                if (context.UserCodeSettings.BinLoggingEnabled)
                    RunBuilder.AppendLine($"if (awaiter.Context.BinloggingEnabled) Settings.Logger.Log(new ILNumerics.Core.Logging.Events.AwaiterArrayArgumentSetEvent(awaiter) {{ IsOutput = false, StorageID = s{i.GetVariableName ().ToUpper ()}.ID, KernelArgumentIndex = {arg} }});");
                arg += 2;
            }

            foreach (var dn in context.GlobalOutputs) {
                RunBuilder.AppendLine ("awaiter.SetKernelArguments(s" + dn.GetVariableName ().ToUpper () + ");");
                if (context.UserCodeSettings.BinLoggingEnabled)
                    RunBuilder.AppendLine($"if (awaiter.Context.BinloggingEnabled) Settings.Logger.Log(new ILNumerics.Core.Logging.Events.AwaiterArrayArgumentSetEvent(awaiter) {{ IsOutput = true, StorageID = s{dn.GetVariableName ().ToUpper ()}.ID, KernelArgumentIndex = {arg} }});");
                arg += 2;
            }

            foreach (var s in context.GlobalScalarVariables) {
                RunBuilder.AppendLine ($"awaiter.SetKernelArgument<{s.Type.Name}>((IntPtr)(&{s.GetVariableName ()}), sizeof({s.Type.Name}));");
                if (context.UserCodeSettings.BinLoggingEnabled) 
                    RunBuilder.AppendLine($"if (awaiter.Context.BinloggingEnabled) Settings.Logger.Log(new ILNumerics.Core.Logging.Events.AwaiterScalarArgumentSetEvent(awaiter) {{ KernelArgumentIndex = {arg}, TypeName = \"{s.Type.Name}\", Value = {s.GetVariableName ()} }});");
                arg++;
            }

            if (context.UserCodeSettings.BinLoggingEnabled)
                RunBuilder.AppendLine($"if (awaiter.Context.BinloggingEnabled) Settings.Logger.Log(new ILNumerics.Core.Logging.Events.SegmentAwaiterCreatedEvent(awaiter, awaiter.PartialWorkloadStartedTicks));");
            RunBuilder.AppendLine("awaiter.SetSetupCompleted();");
            RunBuilder.AppendLine("awaiter.ReleasePendingSize(true);");
        }

        private string createBroadcastSwitches (WriterContext context, BaseNode r) {
            StringBuilder ret = new StringBuilder ();
            BinaryNode bn = r.Find<BinaryNode> (n => n.Children[0]?.GetComplexity () > 10 || n.Children[1]?.GetComplexity () > 10);
            if (bn != null) {
                ret.AppendLine ("[System.Security.SecuritySafeCritical]\r\n        public override bool BroadcastingSwitch(SegmentAwaiter awaiter) {");
                r = renameInputParameterTags (r as RootNode);

                string leftIdent = null, rightIdent = null;
                string retLeftId = null, retRightId = null;
                string retIdent = null;

                var leftMappings = new List<int> ();
                var rightMappings = new List<int> ();
                var retMappings = new List<int> ();
                var reductionNodes = new List<int> ();

                if (bn.Children[0].GetComplexity () > 10) {
                    BaseNode l = r.AsNewRoot (bn.Children[0]);
                    InputArray input = new InputArray("left", bn.Children[0].Type) {Tag = -2};
                    r = r.WithNewLeaf (bn.Children[0], input);
                    reductionNodes.AddRange(l.FindMany<ReductionNode>().Select(n => n.ID));
                    leftIdent = $"S{CreateDerivedSubsegment (l, context, SubsegmentsBuilder, leftMappings, -2)}";
                }
                if (bn.Children[1].GetComplexity () > 10) {
                    BaseNode rr = r.AsNewRoot (bn.Children[1]);
                    InputArray input = new InputArray("right", bn.Children[1].Type) {Tag = -4};
                    r = r.WithNewLeaf (bn.Children[1], input);
                    reductionNodes.AddRange(rr.FindMany<ReductionNode>().Select(n => n.ID));
                    rightIdent = $"S{CreateDerivedSubsegment (rr, context, SubsegmentsBuilder, rightMappings, -4)}";
                }
                int ret_ns = CreateDerivedSubsegment(r, context, SubsegmentsBuilder, retMappings);
                retIdent = $"S{ret_ns}";
                string retConcrete = $"{retIdent}.Segment.CLRKernel.CLRPTDef, {retIdent}.Segment.CLRKernel.RunDef";
                retLeftId = !string.IsNullOrEmpty (leftIdent) ? $"{leftIdent}.Segment.CLRKernel.CLRPTDef, {leftIdent}.Segment.CLRKernel.RunDef" : retConcrete;
                retRightId = !string.IsNullOrEmpty (rightIdent) ? $"{rightIdent}.Segment.CLRKernel.CLRPTDef, {rightIdent}.Segment.CLRKernel.RunDef" : retConcrete;
                ret.AppendLine ("Span<int> lSpan = " + (!string.IsNullOrEmpty(leftIdent) ? $"stackalloc int[{leftMappings.Count}] {{ {string.Join(",", leftMappings)} }};" : "Span<int>.Empty;"));
                ret.AppendLine("Span<int> rSpan = " + (!string.IsNullOrEmpty(rightIdent) ? $"stackalloc int[{rightMappings.Count}] {{ {string.Join(",", rightMappings)} }};" : "Span<int>.Empty;"));
                ret.AppendLine($"Span<int> tSpan = stackalloc int[{retMappings.Count}] {{ {string.Join(",", retMappings)} }};");
                ret.AppendLine($"Span<int> remNodeIds = stackalloc int[{reductionNodes.Count}] {{ {string.Join(",", reductionNodes)} }};");
                ret.AppendLine(@"            awaiter.AsBroadcastingBinary<
                " + bn.Children[0].Type.Name + "," + retLeftId + @",
                " + bn.Children[1].Type.Name + "," + retRightId + @",
                " + retConcrete + @"> (
                " + (!string.IsNullOrEmpty (leftIdent) ? $"{leftIdent}.Segment.Instance" : "null") + @",
                " + (!string.IsNullOrEmpty (rightIdent) ? $"{rightIdent}.Segment.Instance" : "null") + $", {retIdent}.Segment.Instance," + @"
                lSpan, rSpan, tSpan, remNodeIds);");
                ret.AppendLine ("            return true;");
                ret.AppendLine ("}");
            }
            return ret.ToString ();
        }

        /// <summary>
        /// Replace input parameter tags by the corresponding variable names to be used 
        /// within the subsegment (not the kernel signature!)
        /// </summary>
        private RootNode renameInputParameterTags (RootNode r) {
            var copy = r.Clone () as RootNode;
            copy.Find<InputArray> (a => {
                a.Tag = a.GetVariableName ().ToUpper ();
                return false;
            });
            copy.Find<OutputArray> (a => {
                a.Tag = a.GetVariableName ().ToUpper ();
                return false;
            });
            copy.Find<ReturnArray> (a => {
                a.Tag = a.GetVariableName ().ToUpper ();
                return false;
            });
            copy.Find<ScalarVariable> (a => {
                a.Tag = a.GetVariableName ().ToUpper ();
                return false;
            });
            return copy;
        }

        private int CreateDerivedSubsegment(BaseNode ast, WriterContext context, StringBuilder segmentDefinitions, List<int> mappings, 
                                            object retArrayTag = null) {
            ast = EnsureRootNode (ast);
            int retref;
            if (retArrayTag is int) {
                retref = (int) retArrayTag;
                ast.Find<ReturnArray> ().Tag = retref;
            }
            // create new node 
            CSharpSegmentWriter segwr = new CSharpSegmentWriter (Kernels);
            WriterContext c_ = new WriterContext ((IVisitor) segwr) {
                SegmentName = segwr.Name,
                ID = segwr.ID,
                SegmentBaseNamespace = context.SegmentBaseNamespace,
                GenerateHooks = context.GenerateHooks,
                PrintKernelParameters_State2 = context.PrintKernelParameters_State2,
                UserCodeSettings = new CompilerSettings(context.UserCodeSettings), TFM = context.TFM
            };
            ASTIterator.Iterate (ast, segwr, c_, true);
            segmentDefinitions.AppendLine(segwr.ClassDefinition);
            segmentDefinitions.Append(segwr.SubsegmentsBuilder);
            var parentInputs = context.GlobalInputs.Select(n => n.GetVariableName().ToUpper()).Concat(context.GlobalOutputs.Select(n => n.GetVariableName().ToUpper()))
                .Concat(context.GlobalScalarVariables.Select(n => n.GetVariableName().ToUpper())).ToArray();
            var subSegInputs = c_.GlobalInputs.Select(n => n.Tag.ToString()).Concat(c_.GlobalOutputs.Select(n => n.Tag?.ToString()))
                .Concat(c_.GlobalScalarVariables.Select(n => n.Tag.ToString())).ToArray();
            int toKernelIndex(int s) {
                if (s < 0) return s;
                var nNDA = context.GlobalInputs.Count + context.GlobalOutputs.Count;
                if (s < nNDA) 
                    return s * 2;
                return s - nNDA + 2 * nNDA;
            }
            for (int i = 0; i < subSegInputs.Length; i++) {
                if (int.TryParse(subSegInputs[i], out int retpos)) {
                    mappings.Add(retpos);                    
                } else {
                    // map subsegment input back to input on prev. level 
                    for (int j = 0; j < parentInputs.Length; j++) {
                        if (subSegInputs[i] == parentInputs[j]) {
                            int kernelPos = toKernelIndex(j);
                            mappings.Add(kernelPos);
                            break;
                        }
                    }
                }
            }
            if (mappings.Count != subSegInputs.Length)
                Debugger.Break();

            return (int)segwr.ID;
        }

        private string ConvertToBroadcasting (string prefix, WriterContext context, BaseNode ast, StringBuilder segmentDefinitions) {
            BinaryNode bn = ast.Find<BinaryNode> (n => n.Children[0]?.GetComplexity () > 10 || n.Children[1]?.GetComplexity () > 10);
            if (bn != null) {
                if (bn.Children[0].GetComplexity () > 10) {
                    BaseNode l = ast.AsNewRoot (bn.Children[0]);
                    InputArray input = new InputArray("left", bn.Children[0].Type);
                    ast = ast.WithNewLeaf (bn.Children[0], input);
                    input.Tag = ConvertToBroadcasting (prefix + "l", context, l, segmentDefinitions);
                }
                if (bn.Children[1].GetComplexity () > 10) {
                    BaseNode rr = ast.AsNewRoot (bn.Children[1]);
                    InputArray input = new InputArray("right", bn.Children[1].Type);
                    ast = ast.WithNewLeaf (bn.Children[1], input);
                    input.Tag = ConvertToBroadcasting (prefix + "r", context, rr, segmentDefinitions);
                }
                return ConvertToBroadcasting (prefix, context, ast, segmentDefinitions); 
            }
            // end of recursion
            ast = EnsureRootNode(ast);
            // create new node 
            CSharpSegmentWriter segwr = new CSharpSegmentWriter(Kernels);
            WriterContext c_ = new WriterContext((IVisitor)segwr) { 
                SegmentName = segwr.Name, 
                SegmentBaseNamespace = context.SegmentBaseNamespace, 
                ID = segwr.ID,
                GenerateHooks = context.GenerateHooks,
                PrintKernelParameters_State2 = context.PrintKernelParameters_State2 };
            ASTIterator.Iterate(ast, segwr, c_, true);
            segmentDefinitions.AppendLine(segwr.ClassDefinition);
            segmentDefinitions.Append(segwr.SubsegmentsBuilder);
            StringBuilder ret = new StringBuilder();
            ret.Append(segwr.SegmentRunFunctionFullyQualifiedName + "(");
            ret.Append(String.Join(",", segwr.InvocationArgumentListNodes.Select(n => n.Tag.ToString())));
            ret.AppendLine(")");
            return ret.ToString();
        }

        private BaseNode EnsureRootNode(BaseNode node) {
            if (node == null) throw new ArgumentNullException("node");
            if (node is RootNode) return node;
            if (node is ReturnArray)
                return new RootNode(node);
            else
                return new RootNode(new ReturnArray(node.Type, node));    // node is assumed to be an expression which maps to an OutArray
        } 

        private string getDetermineDeviceFunction (WriterContext context, RootNode r) {
            List<string> inputparams = new List<string> ();
            var addCurrInputs = from inp in context.GlobalInputs select getStorage4ElementType(inp) + " s" + inp.GetVariableName ().ToUpper ();
            inputparams.AddRange (addCurrInputs);
            inputparams.AddRange (from inp in context.GlobalScalarVariables select inp.Type.Name + " " + inp.GetVariableName ());
            inputparams.Add (NamesMapper.Map("ExecutionContext") + " context");

            StringBuilder ret = new StringBuilder ("public override bool DetermineDevice(SegmentAwaiter awaiter) {");
            ret.Append ($@"
var fl = {CSharpInstructionCostWriter.Create (context, r)};
base.assignPUCosts<{Helper.DetermineSegmentElementType (context, r)}>(ref fl, awaiter.Context);
");
            ret.AppendLine ("base.AddTransferCosts(awaiter);");
            ret.Append (@"
base.SelectDevice(awaiter.Context); 
return true;
}");
            return ret.ToString ();
        }

        private void writeRunFunctionSignature (WriterContext context, BaseNode ast) {
            List<string> argList = new List<string> ();
            List<string> sclConversionsGlobal = new List<string> ();
            List<BaseNode> argListNodes = new List<BaseNode> ();
            for (int inputCnt = 0; inputCnt < context.GlobalInputs.Count; inputCnt++) {
                var arrNode = context.GlobalInputs[inputCnt];
                argList.Add(getConcreteArray4ElementType(arrNode) + " " + arrNode.GetVariableName().ToUpper());
                sclConversionsGlobal.Add("");
                argListNodes.Add(arrNode);
            }
            for (int outputCnt = context.ReturnValue != null ? 1 : 0; outputCnt < context.GlobalOutputs.Count; outputCnt++)
            {
                var arrNode = context.GlobalOutputs[outputCnt];
                argList.Add(getOutputArray4ElementType(arrNode) + " " + arrNode.GetVariableName().ToUpper());
                sclConversionsGlobal.Add("");
                argListNodes.Add(arrNode);
            }
            for (int outputCnt = 0; outputCnt < context.GlobalScalarVariables.Count; outputCnt++) {
                var arrNode = context.GlobalScalarVariables[outputCnt];
                argList.Add(arrNode.Type.Name + " " + arrNode.GetVariableName());
                string conversion = getScalarConversionExpressionString(arrNode);
                sclConversionsGlobal.Add(conversion);
                argListNodes.Add(arrNode);
            }
            argList.Add("ulong invocIdent");
            argList.Add("ExecutionContext c = null"); //execution context passed from the session

            this.InvocationArgumentConversions = sclConversionsGlobal.ToArray();
            var ns1 = (!string.IsNullOrEmpty(context.SegmentBaseNamespace)) ? $"ILNumerics.{context.SegmentBaseNamespace}." : "";
            if (context.ReturnValue != null) {
                var retType = getOutputArray4ElementType(context.ReturnValue);
                RunBuilder.AppendLine("public unsafe new " + retType + " Run(" + string.Join(",", argList) + ") {");
            } else {
                RunBuilder.AppendLine("public unsafe new void Run(" + string.Join(",", argList) + ") {");
            }

            this.SegmentRunFunctionFullyQualifiedName = ns1 + this.Name + ".Segment.Instance.Run";
            this.InvocationSyntaxArgumentListTags = (from n in argListNodes select n.Tag.ToString()).ToArray();
            this.InvocationArgumentListNodes = argListNodes.ToArray();

            RunBuilder.AppendLine ("var procThis = true;");
            RunBuilder.AppendLine ("try {");
            RunBuilder.AppendLine ("base.EnterRun(" + (context.ProfilingEnabled ? "true" : "") + ");");
        }

        private string getScalarConversionExpressionString (ScalarVariable arrNode) {
            if (arrNode.Type != arrNode.TypeDefined && arrNode.TypeDefined.Name == "Nullable`1") {
                return "(" + arrNode.Type.FullName + ")({0})";
            } else {
                return "";
            }
        }

        private void writeDeclInitExecContext (WriterContext context, RootNode r, bool declareInputs = true, bool declareOutputsAndScalars = true) {
            if (declareInputs) {
                foreach (var i in context.GlobalInputs) {
                    string v = i.GetVariableName ().ToUpper ();
                    RunBuilder.AppendLine ("if (object.Equals(" + v + ", null)) throw new ArgumentNullException(nameof(" + v + "));");
                    RunBuilder.AppendLine ("var s"+v+" = " + v + ".GetStorage();\r\n");
                }
            }
            if (declareOutputsAndScalars) {
                foreach (var o in context.GlobalOutputs) {
                    if (o != context.ReturnValue) {
                        var v = o.GetVariableName().ToUpper();
                        RunBuilder.AppendLine("var s"+v+" = " + v + "?.GetOutStorage();\r\n");
                        RunBuilder.AppendLine("var s"+v+"IO = false;\r\n");
                    }
                }
                if (context.ReturnValue != null) {
                    var v = context.ReturnValue.GetVariableName().ToUpper();
                    RunBuilder.AppendLine(getStorage4ElementType(context.ReturnValue) + " s"+v+" = null; s"+v+" = s"+v+".CreateSegmentInternal();");
                    RunBuilder.AppendLine("var ret = s"+v+".GetRetArray();");
                }
            }
        }

        private void writeScalarSection (WriterContext context, RootNode r) {
            var generators = (from g in context.GlobalGeneratorArray where !g.IsScalar select g);
            string cond = (from v in context.GlobalInputs select "s" + v.GetVariableName ().ToUpper () + ".IsScalarDetermined()").Count () > 0 ?
            String.Join (" && ", from v in context.GlobalInputs select "s" + v.GetVariableName ().ToUpper () + ".IsScalarDetermined()") : "false";
            RunBuilder.AppendLine ("if (" + cond + ") {");
            List<string> argList = new List<string> ();
            foreach (var i in context.GlobalInputs) {
                string v = i.GetVariableName ();
                RunBuilder.AppendLine (i.Type.Name + " " + v.ToLower () + " = ((" + i.Type.Name + "*)(s" + v.ToUpper () + ".GetHandlesInternal()[0] as NativeHostHandle).GetPointerUnsafe())[s" + v.ToUpper () + ".Size.BaseOffset];");
                argList.Add (v.ToLower ());
            }

            foreach (var o in context.GlobalOutputs)
                if (!(o is ReturnArray)) {
                    string v = o.GetVariableName ();
                    RunBuilder.AppendLine (o.Type.Name + " " + v.ToLower () + " = default(" + o.Type.Name + ");");
                    argList.Add ("ref " + v.ToLower ());
                }
            foreach (var s in context.GlobalScalarVariables) {
                string v = s.GetVariableName ();
                argList.Add(v.ToLower ());
            }

            if (context.ReturnValue != null) RunBuilder.Append (context.ReturnValue.Type.Name + " " + context.ReturnValue.GetVariableName ().ToLower () + " = ");
            RunBuilder.AppendLine ("ScalarFunction(" + string.Join (",", argList) + ");");
            foreach (var o in context.GlobalOutputs)
                if (!(o is ReturnArray)) {
                    string v = o.GetVariableName ();
                    RunBuilder.AppendLine ("if (!object.Equals(s" + v.ToUpper () + ",null)) {\r\nif (s" + v.ToUpper () + "IO) {\r\n    ((" + o.Type.Name + "*)(s" + v.ToUpper () + ".GetHandlesInternal()[0] as NativeHostHandle).GetPointerUnsafe())[s" + v.ToUpper () + ".Size.BaseOffset] = " + v.ToLower () + "; \r\n} else {\r\ns" + v.ToUpper () + ".Assign(" + getStorage4ElementType (o) + ".Create(" + v.ToLower () + "));\r\n} }");
                }

            RunBuilder.Append("return");
            if (context.ReturnValue != null) {
                RunBuilder.AppendLine(" " + getStorage4ElementType(context.ReturnValue) + ".Create((" + context.ReturnValue.Type.Name + ")" + context.ReturnValue.GetVariableName().ToLower() + ", ndims: s" + context.ReturnValue.GetVariableName().ToUpper() + ".S.NumberOfDimensions).GetRetArray()");
            }
            RunBuilder.AppendLine (";");
            RunBuilder.AppendLine ("} else if (context.SplitDimNode.GRange == 0) {");
            foreach (var o in context.GlobalOutputs)
                if (!(o is ReturnArray)) {
                    string v = o.GetVariableName ();
                    RunBuilder.AppendLine("if (!object.Equals(s" + v.ToUpper() + ",null) && !s" + v.ToUpper() + "IO) {\r\n    Helper.BC_configureFinalize(s" + v.ToUpper() + ".S.GetBSD(true), null, Settings.ArrayStyle == ArrayStyles.numpy ? (int)s" + v.ToUpper() + ".S.NumberOfDimensions - 1 : 0);\r\n}");
                }
            if (context.ReturnValue != null) {
                RunBuilder.AppendLine("Helper.BC_configureFinalize(s" + context.ReturnValue.GetVariableName().ToUpper() + ".S.GetBSD(true), null, Settings.ArrayStyle == ArrayStyles.numpy ? (int)s" + context.ReturnValue.GetVariableName().ToUpper() + ".S.NumberOfDimensions - 1 : 0);");
                RunBuilder.Append($"return empty<{context.ReturnValue.Type}>(s{context.ReturnValue.GetVariableName().ToUpper()}.S);");
            } else {
                RunBuilder.Append ("return;");
            }
            RunBuilder.AppendLine ("}");
        }

        private void writeCallDetermineDevice(WriterContext context, RootNode r) {
            if (context.GenerateHooks)
                RunBuilder.AppendLine ("OnBeforeDetermineDevice(context, null); "); 
            List<string> inputparams = new List<string> ();
            var addCurrInputs = from inp in context.GlobalInputs select "s" + inp.GetVariableName ().ToUpper ();
            inputparams.AddRange (addCurrInputs);
            inputparams.AddRange (from inp in context.GlobalScalarVariables select inp.GetVariableName () ?? "");
            inputparams.Add (CONTEXTVARNAME);
            string ip = string.Join (",", inputparams).Trim ();

            RunBuilder.AppendLine ($"var {DEVICEIDVARNAME} = {DETERMINEDEVICEFUNCTIONNAME}(" + ip + ");");
            if (context.GenerateHooks)
                RunBuilder.AppendLine ("OnAfterDetermineDevice(context, ref " + DEVICEIDVARNAME + ");");
            RunBuilder.AppendLine ("var " + DEVICEVARNAME + " = ILNumerics.Core.DeviceManagement.DeviceManager.GetDevice("+ DEVICEIDVARNAME + ");");
        }

        private void writeCreateStorage4OutputArrays (WriterContext context, RootNode r) {
            foreach (DataNode o in context.GlobalOutputs)
                if (!object.Equals (o, null)) {
                    string s = "s" + o.GetVariableName ().ToUpper ();
                    if (!object.Equals (context.ReturnValue, o)) {
                        RunBuilder.AppendLine ("if (!s" + o.GetVariableName ().ToUpper () + "IO) {");
                    }
                    RunBuilder.AppendLine("if (!object.Equals("+s+",null)) {\r\n"+s+".ResetHandlesInternal(); \r\ndevice.New<"+o.Type.Name+">((ulong)"+s+".S.NumberOfElements, "+s+".GetHandlesInternal(), PoolSizePolicy.Segment);\r\n}");
                    RunBuilder.AppendLine("Helper.BC_configureFinalize("+s+".S.GetBSD(true), null, context.WDim0.GetValueOrDefault());");
                    if (!object.Equals (context.ReturnValue, o)) {
                        RunBuilder.AppendLine ("}");
                    }
                }
        }

        private void writeThisSegment(WriterContext context, RootNode r) {
            var targetNode = context.ReturnValue != null ? context.ReturnValue : context.GlobalOutputs[0];
            string outArray = targetNode.GetVariableName();

            RunBuilder.AppendLine (@"
                        
                        " + (context.GenerateHooks ? "OnBeforeIdentifyKernel(context,device);" : "") + @"
                        var prepDev = PreparedDevices.Get(0, context, device, this);
                        " + (context.GenerateHooks ? "OnAfterPrepareExecutionPath(," + DEVICEVARNAME + @",PreparedDevices[deviceIdent]);" : "") + @"
                        Statistics.LastRun = $""{prepDev.GetHashCode()}: {device}"";
            ");


            RunBuilder.AppendLine(@"
                if (device is HostDevice 
                    && (ILNumerics.Settings.MaxNumberThreads == 1) // feasible | required? 
                    && " + string.Join(" && ", context.GlobalInputs.Concat<DataNode>(context.GlobalOutputs).Select<DataNode, string>(v => "s" + v.GetVariableName().ToUpper() + ".GetHandlesInternal().IsReadyOnDevice(0)")) + ") {");
            List<string> argList = new List<string>();
            argList.AddRange(context.GlobalInputs.Concat<DataNode>(context.GlobalOutputs).Select<DataNode, string>(v => "(" + v.Type.Name + "*)(s" + v.GetVariableName().ToUpper() + ".GetHandlesInternal()[0] as NativeHostHandle).Pointer,s" + v.GetVariableName().ToUpper() + ".S.GetBSD(false)"));
            argList.AddRange(context.GlobalScalarVariables.Select(v => v.GetVariableName() ?? ""));
            argList.Add("context.WDim0.GetValueOrDefault()");
            for (int i = 0; i < context.WorkingDimensions.Count; i++) {
                argList.Add($"context.Nodes[{context.WorkingDimensions.Count - 1 - i}].WorkSize");
            }
            argList.Add("context.WDim0ExecChunkLength.Value");
            argList.Add("gid");
            RunBuilder.AppendLine("var sw = System.Diagnostics.Stopwatch.StartNew();");
            RunBuilder.AppendLine("for (int gid = 0; gid < context.SplitDimNode.GRange; gid++) {");
            RunBuilder.AppendLine("\r\n                prepDev.GetKernel<CLRKernel>().Run(" + string.Join(",\r\n\t\t\t\t\t\t", argList) + ");");
            RunBuilder.AppendLine("}");
            RunBuilder.AppendLine("Statistics.ExecutionTimes.Update(sw.ElapsedTicks / Statistics.MSFreq);");
            RunBuilder.AppendLine(@"
                } else {
");

            RunBuilder.AppendLine("IntPtr* waitHandlesInp = stackalloc IntPtr[" + (context.GlobalInputs.Count + context.GlobalOutputs.Count + 1) + "];");
            RunBuilder.AppendLine("uint argCount = 0;");
            RunBuilder.AppendLine("AsyncOpAwaiter awaiter = device.CreateAwaiter<CLRKernel.CLRPTDef,CLRKernel.RunDef>(this,prepDev," + context.ProfilingEnabled.ToString().ToLower() + ");");
            RunBuilder.AppendLine("awaiter.PrWDIM = context.PrWDim; awaiter.PrDLen = context.PrDLen;");

            foreach (var i in context.GlobalInputs) {
                RunBuilder.AppendLine("awaiter.SetKernelArguments(ref argCount, s" + i.GetVariableName().ToUpper() + ", waitHandlesInp);");
            }

            foreach (var dn in context.GlobalOutputs) {
                RunBuilder.AppendLine("awaiter.SetKernelArguments(ref argCount, s" + dn.GetVariableName().ToUpper() + ", waitHandlesInp, isOutput: true);");
            }

            foreach (var s in context.GlobalScalarVariables) {
                RunBuilder.AppendLine("awaiter.SetKernelArgument(ref argCount, (IntPtr)(&" + s.GetVariableName() + "), sizeof(" + s.Type.Name + "));");
            }

            RunBuilder.AppendLine("long wd = context.WDim0.GetValueOrDefault();");
            RunBuilder.AppendLine("awaiter.SetKernelArgument(ref argCount, (IntPtr)(&wd), sizeof(long));");
            var rNode = context.WorkingDimensions[0].ReductionNode.ID;
            for (int i = 0; i < context.WorkingDimensions.Count; i++) {
                var wdim = context.WorkingDimensions[i];
                RunBuilder.AppendLine($"wd = context.Nodes[{context.WorkingDimensions.Count - 1 - i}].WorkSize;");
                RunBuilder.AppendLine("awaiter.SetKernelArgument(ref argCount, (IntPtr)(&wd), sizeof(long));");
            }
            RunBuilder.AppendLine("wd = context.WDim0ExecChunkLength.Value;");
            RunBuilder.AppendLine("awaiter.SetKernelArgument(ref argCount, (IntPtr)(&wd), sizeof(long));");
            RunBuilder.AppendLine("var outEvent = awaiter.Run<CLRKernel,CLRKernel.CLRPTDef,CLRKernel.RunDef>(context, waitHandlesInp, awaiter);");
            if (context.GenerateHooks) {
                RunBuilder.AppendLine("OnAfterEnqueKernel(context, outEvent);");
            }
            RunBuilder.AppendLine("}");
        }

        private void writeCloseRunFunction(WriterContext context, RootNode r) {
            if (context.ReturnValue != null) {
                RunBuilder.AppendLine("return ret;");
            } else {
                RunBuilder.AppendLine("return;");
            }
            List<string> disposals = new List<string>(from inp in context.GlobalInputs select "(" + inp.GetVariableName().ToUpper() + " as " + getReturnArray4ElementType(inp) + ")?.Dispose();");
            RunBuilder.AppendLine($@"
            }} finally {{
                if (procThis) {{
                    {String.Join (Environment.NewLine??"", disposals)}
                }}
            }}");
            RunBuilder.AppendLine("}");
        }

        private static string getConcreteArray4ElementType(DataNode elemType) {
            if (elemType.Type == typeof(bool)) {
                return "ILNumerics.Core.Arrays.ConcreteArray<bool, Logical, InLogical, OutLogical, RetLogical, ILNumerics.Core.StorageLayer.LogicalStorage>";
            }
            var type = elemType.Type.Name;
            return $"ILNumerics.Core.Arrays.ConcreteArray<{type}, Array<{type}>, InArray<{type}>, OutArray<{type}>, RetArray<{type}>, ILNumerics.Core.StorageLayer.Storage<{type}>>";
        }
        private static string getLocalArray4ElementType(DataNode elemType) {
            if (elemType.Type == typeof(bool)) {
                return "ILNumerics.Logical";
            }
            var type = elemType.Type.Name;
            return $"ILNumerics.Array<{type}>";
        }
        private static string getStorage4ElementType(DataNode elemType) {
            if (elemType.Type == typeof(bool)) {
                return "ILNumerics.Core.StorageLayer.LogicalStorage";
            }
            var type = elemType.Type.Name;
            return $"ILNumerics.Core.StorageLayer.Storage<{type}>";
        }
        private static string getOutputArray4ElementType(DataNode elemType) {
            if (elemType.Type == typeof(bool)) {
                if (elemType is OutputArray)
                    return "OutLogical";
                return "RetLogical";
            }
            var type = elemType.Type.Name;
            if (elemType is OutputArray) {
                return $"OutArray<{type}>";
            }
            return $"RetArray<{type}>";
        }
        private static string getReturnArray4ElementType(DataNode elemType)
        {
            if (elemType.Type == typeof(bool))
            {
                return "RetLogical";
            }
            var type = elemType.Type.Name;
            return $"RetArray<{type}>";
        }

        protected virtual string getAPISignature(WriterContext context, RootNode r, out string customFuncDelegateDefinition) {

            List<string> inputparams = new List<string> ();

            var addCurrInputs = from inp in context.GlobalInputs select getConcreteArray4ElementType (inp);
            inputparams.AddRange (addCurrInputs);
            int retArrOffs = 0;
            if (context.ReturnValue != null)
                retArrOffs = 1; //  the (optional) return value should be in the last parameter, but we want it returned as a regular retValue
            for (int i = retArrOffs; i < context.GlobalOutputs.Count; i++) {
                inputparams.Add (getOutputArray4ElementType (context.GlobalOutputs[i]));
            }
            for (int i = 0; i < context.GlobalScalarVariables.Count; i++) {
                var type = context.GlobalScalarVariables[i].Type;
                inputparams.Add (type.Name);
            }
            inputparams.Add ("ulong");
            inputparams.Add ("ExecutionContext");
            string funcDelimiter = "";
            if (context.ReturnValue != null) {
                customFuncDelegateDefinition = defineCustomFuncDelegate (context, r, inputparams.Count, 1, out funcDelimiter);
                inputparams.Add (getOutputArray4ElementType (context.ReturnValue));
                SegmentGenericType = funcDelimiter + "Func<" + string.Join (",", inputparams) + ">";
            } else {
                customFuncDelegateDefinition = defineCustomFuncDelegate (context, r, inputparams.Count, 0, out funcDelimiter);
                SegmentGenericType = funcDelimiter + "Action<" + string.Join (",", inputparams) + ">";
            }
            return (string) SegmentGenericType;
        }

        private string defineCustomFuncDelegate (WriterContext context, RootNode r, int nrInputParameters, int nrRetParameters, out string customFuncDelegatePrefix) {
            //net461 Func<...> and Action<...> support up to 16 parameters only. 
            if (nrInputParameters <= 16) {
                customFuncDelegatePrefix = "";
                return "";
            }

            // we use custom (sub-) delegates within the segment (partial class of segment), otherwise
            var typeParams = (from e in new byte[nrInputParameters] select e).Select<byte, int> ((e, i) => i);
            var delegateDef = $"public delegate {(nrRetParameters == 0 ? "void Action <" : "TResult Func<")}{string.Join (",", typeParams.Select (e => string.Format ("T{0}", e)))}{(nrRetParameters == 0 ? "" : ", out TResult")}>({string.Join (",", typeParams.Select (e => string.Format ("T{0} _{1}", e, e)))});";
            customFuncDelegatePrefix = "Segment.";
            return delegateDef;
        }

        private void CreateTestAdapter (WriterContext contxt, RootNode r) {
            if (contxt.GenerateTestAdapter) {
                TestAdapter = @"        public class TestAdaptor : " + Name + @" {

            ParallelDim m_unroll;
            ParallelDim m_vector;
            uint? m_wdim0;
            string m_kernel;
            uint? m_deviceID; 

            public TestAdaptor(uint? wdim0 = null, 
                                ParallelDim vector = null, 
                                ParallelDim unroll = null, 
                                string kernel = null, 
                                uint? deviceID = null) {

                this.m_unroll = unroll;
                this.m_vector = vector;
                this.m_wdim0 = wdim0;
                this.m_kernel = kernel;
                this.m_deviceID = deviceID; 
            }
            protected override DynamicKernel getSource(CLDevice dev, ExecutionContext context) {
                DynamicKernel kernel; 

                if (!String.IsNullOrEmpty(m_kernel)) {

                    kernel = DynamicKernel.Unpack(m_kernel); 

                } else {

                    kernel = DynamicKernel.Unpack(m_CPUKernel);

                    kernel.VectorDim.Index = context.VDim;
                    kernel.VectorDim.Factor = context.VLen;

                    kernel.UnrollDim.Index = context.UDim;
                    kernel.UnrollDim.Factor = context.ULen;

                    if (m_unroll != null) kernel.UnrollDim = m_unroll;
                    if (m_vector != null) kernel.VectorDim = m_vector;

                }

                System.Diagnostics.Trace.WriteLine(kernel.ToString());
                return kernel; 

            }
            //protected override object DetermineKernelParameter<T>(Device device, ExecutionContext context) {
                
            //    var ret = base.IdentifyKernel<T>(device, context);

            //    if (m_unroll != null) {
            //        context.UDim = m_unroll.Index;
            //        context.ULen = m_unroll.Factor;
            //    }
            //    if (m_vector != null) {
            //        context.VDim = m_vector.Index;
            //        context.VLen = m_vector.Factor;
            //    }
            //    if (m_wdim0.HasValue) {
            //        context.WDim0 = m_wdim0.GetValueOrDefault();
            //    }
            //    return $""{device.Index}-{context.UDim}-{context.ULen}-{context.VDim}-{context.VLen}"";
            //}
        }"; 
            } else {
                TestAdapter = "";
            }
        }
   
        private void WriteClassDefinition (WriterContext context, RootNode r) {
            string customFuncDelegateDefinition;
            ClassBuilder.AppendLine($@"
namespace ILNumerics.{context.SegmentBaseNamespace}.{Name} {{
#if !ILN_ENABLE_WARNINGS
#pragma warning disable
#endif
using System;
using System.Collections.Generic;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.OpenCL;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal; 
using ILNumerics.Accelerator.AST;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using System.Runtime.InteropServices;
using System.Numerics;
using static ILNumerics.ILMath;

    //Writer info: ILNumerics Accelerator, version: {System.Diagnostics.FileVersionInfo.GetVersionInfo (GetType ().Assembly.Location).FileVersion.ToString ()}
    
    [System.Security.SecuritySafeCritical]
    public class Segment : Segment<{this.getAPISignature (context, r, out customFuncDelegateDefinition)}> {{

        {customFuncDelegateDefinition}
        static Segment() {{
            
        }}
        static Segment _instance; 

        public static Segment Instance {{
            get {{
                if (_instance == null) {{
                    _instance = new Segment();
                }}
                return _instance; 
            }}
        }}

        public Segment() : base(
            CLRKernelBase<CLRKernel.CLRPTDef, CLRKernel.RunDef>.DetermineKernelParameterOffsets(null), 
            {context.GlobalInputs.Count},{context.GlobalOutputs.Count},{context.GlobalScalarVariables.Count}) {{
            base.Run = Run;
            Name = ""{SegmentInfo4Name}"";
            CompilerFlags = {context.UserCodeSettings.GetHashCode()};
            Instances.TryAdd(Identifier, this); 
            for (int i = 0; i < DeviceManager.GetDeviceCount(); i++) C[i].W = new float[{context.WorkingDimensions.Count}];
            WDimsCount = {context.WorkingDimensions.Count};
            {(context.UserCodeSettings.BinLoggingEnabled ? "Settings.Logger.Log(new ILNumerics.Core.Logging.Events.SegmentInstantiatedEvent(this));" : "")}
        }}

        {ScalarFunction} 

        {(context.UserCodeSettings.AllowLegacyFallback  ? LegacyRunFunction : "// The legacy fallback was disabled by configuration settings.")}

        {BroadcastingSwitch}

        {SetSizeFunction}

        {DetermineDeviceFunction}

        {this.RunFunction}

        {this.CLRKernelClassDefinition}

        {this.TestAdapter}

        }}
    }}
");
            ClassDefinition = ClassBuilder.ToString();
            SubsegmentDefinitions = SubsegmentsBuilder.ToString();
        }
    }
}
