/*
 * Generates C# source for kernels that run on the CLR. One set of methods writes the kernel
 * method's signature, prolog and local declarations into a DynamicKernel. The other set stores
 * three strings on the WriterContext: a sequential struct with one field per kernel parameter, a
 * RunDef delegate signature, and a BaseRun override that reads that struct and calls Run once per
 * index of its work item. GetKernelClassDefinition joins those three strings into a nested
 * CLRKernel class, so CreateCLRPTDef, CreateRunDef and CreateBaseRunOverride must run on the same
 * context first; only CLRPTDef is checked. Parameters whose type starts with "BSD" become long*
 * pointers in every generated signature.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using ILNumerics.Accelerator.Core.Compiler;
using ILNumerics.Core.Segments;


namespace ILNumerics.Accelerator.AST
{
    public class CLRWriter : KernelWriterBase
    {

        #region Properties
        internal override SegmentKernelKind KernelKind => SegmentKernelKind.CLR;
        #endregion

        #region API

        /// <summary>
        /// Builds the text of a GetCLRKernelInstance override plus the nested CLRKernel class,
        /// pasting CLRPTDef, RunDef and BaseRunOverride from the context verbatim. Only an empty
        /// CLRPTDef throws; a missing RunDef or BaseRunOverride concatenates as nothing, leaving
        /// that member out of the class.
        /// </summary>
        internal static string GetKernelClassDefinition(WriterContext context, RootNode r)
        {
            if (string.IsNullOrEmpty(context.CLRPTDef)) throw new InvalidOperationException("Missing context.CLRPTDef. Must run CLRWriter to build CLR kernels first! ");

            return
            @"public override CLRKernelBase GetCLRKernelInstance(IKernel dk, ExecutionContext context) {
                return new CLRKernel(dk, context);
            }
            public class CLRKernel : CLRKernelBase<CLRKernel.CLRPTDef, CLRKernel.RunDef> {

                " + context.CLRPTDef + @"

                public CLRKernel(IKernel dkernel, ExecutionContext context)
                    :base(dkernel, context) { }
                protected CLRKernel() : base(null) { }

                " + context.RunDef + @"

                " + context.BaseRunOverride + @"

            }";
        }

        #endregion

        #region implementation

        protected override void DeclareLocalVars(DynamicKernel kernel, BaseNode node, WriterContext context)
        {
            // The name pattern is the lowercased node variable name plus "_{0}_{{0}}": the
            // VectorLiteral fills {0}, and the doubled braces survive that first formatting as a
            // literal {0} for a later substitution.
            var codeLit = new CompoundExpression(node.GetVariableName().ToLower() + "_{0}_{{0}}", new VectorLiteral("", false, false, false));
            // The condition picks the declaration form. Where IsVectorLenUnequalCondition holds, a
            // Vector<T> local is set to default; otherwise a scalar of the node type is set to a
            // cast zero. For a Double node this gives "Vector<Double> name = default;" or "Double
            // name =  (Double)(0);".
            CodeExpression result = new ConditionalExpression(
                new CompoundUnrolledCode("{1} {2} = default;\r\n", new CodeLiteral($"Vector<{node.Type.Name}>"), codeLit),
                new CompoundUnrolledCode("{1} {2} =  ({1})(0);\r\n", new CodeLiteral(node.Type.Name), codeLit),
                new IsVectorLenUnequalCondition());
            kernel.Add(result);
        }


        /// <summary>
        /// Emits the header of the public static unsafe kernel method and ends with its opening
        /// brace, so later steps must add the body and the closing brace. Three optional trailing
        /// parameters follow the kernel parameters: gid0 (default 0), localSize (default 1) and
        /// ctx.
        /// </summary>
        public override void WriteFunctionSignature(DynamicKernel kernel, SegmentKernelKind kind, WriterContext context)
        {

            // In CLR ouput we generate input variables differently: this is done via the aggregated struct.
            // -- this restores the default parameter definition, even if not used. 
            if (kernel.Parameters == null || kernel.Parameters.Count() == 0)
            {
                // A null or empty parameter list is rebuilt here, so the signature lists the same
                // parameters as the CLRPTDef struct.
                KernelWriterBase.CreateKernelParameterList(context, kernel);
            }


            // A parameter typed "BSD…" is declared as long*, and a name starting with "BSD" is
            // lowercased. Any other parameter keeps its type and name; for example, "double* A"
            // stays "double* A".
            kernel.Add(new CodeLiteral($@"
                public static unsafe void {kernel.Name} (
                    {String.Join(",\r\n", kernel.Parameters.Select(p => (p.Type.StartsWith("BSD") ? "long*" : p.Type) + " " + (p.Name.StartsWith("BSD") ? p.Name.ToLower() : p.Name)))},
                    long gid0 = 0, 
                    long localSize = 1,
                    IntPtr ctx = default(IntPtr)) {{"));

        }

        /// <summary>
        /// Writes the kernel prolog in this order: an optional comment block, const declarations
        /// for working dimensions and scalar constants, the lane index vector and loader buffer
        /// when vectorizing, and finally the prolog code of reduction nodes under the first working
        /// dimension.
        /// </summary>
        public override void WriteProlog(DynamicKernel kernel, SegmentKernelKind kind, WriterContext context)
        {
            #region hints

            // This block emits only comments, so it changes nothing in the kernel's behaviour.
            if (context.PrintKernelParameters_State2)
            {
                kernel.Add(new CodeLiteral("// ====== Kernel State 2 Parameters ======="));
                kernel.Add(new CodeLiteral("//[[PLACEHOLDER]]"));
                kernel.Add(new CodeLiteral($"// SplitDim: {context.SplitDim}"));
                kernel.Add(new CompoundExpression("// VectorIndex: {0}", new VectorDimIndexLiteral()));
                kernel.Add(new CompoundExpression("// VectorFactor: {0}", new VectorLiteral()));
                kernel.Add(new CompoundExpression("// UnrollIndex: {0}", new UnrollDimIndexLiteral()));
                kernel.Add(new CompoundExpression("// UnrollFactor: {0}", new UnrollFactorLiteral()));
                kernel.Add(new CompoundExpression("/* KernelIdentifier: {0}*/", new ContextPropertyExpression("get_LastKernelIdentifier")));
                kernel.Add(new CompoundExpression("/* ArrayStyle: {0}*/", new ContextPropertyExpression("get_ArrayStyle")));
            }
            #endregion

            // custom working dimensions
            foreach (var wd in context.WorkingDimensions)
            {
                // Every working dimension except wdim0 becomes a compile-time int constant, using
                // its stored value.
                if (wd.Name != "wdim0")
                {
                    kernel.Add(new CodeLiteral($"const int {wd.Name} = {wd.Value};"));
                }
            }


            foreach (var c in context.GlobalScalarConstants)
            {
                // Constants whose subtree holds a SizeDefinition are skipped. Each other constant
                // becomes a const with a lowercased name and a literal typed by
                // decorateLiteralType.
                if (c.Find<SizeDefinition>() == null)
                    kernel.Add(new CodeLiteral("const " + c.Type.Name + " " + c.GetVariableName().ToLower() + " = " + decorateLiteralType(c, clr: true) + ";"));
            }
            // A null result means the global arrays do not share one vector lane count. Setting
            // NoVectorization then also keeps the block below from dereferencing the null type.
            var prominentVectorElementType = findProminentVectorElementType(context);
            if (prominentVectorElementType == null) kernel.Flags |= KernelFlags.NoVectorization;
            if ((kernel.Flags & KernelFlags.NoVectorization) == 0)
            {

                var constval = prominentVectorElementType.Name;
                string stackallocexpr = string.Empty;
                // this would also work for no-vectorization case, but is more expensive than assigning VC(0) (Nothing/default anyway)
                if (context.TargetsNETFW())
                {
                    // The .NET Framework branch writes the lane indices into a stackalloc long
                    // buffer and reads them back as a Vector<long> through Unsafe.Read. The other
                    // branch builds the Vector<long> straight from a stackalloc span. In both, {0}
                    // takes the vector length, {1} the list from VectorReplicateLiteral, and
                    // doubled braces emit literal braces.
                    stackallocexpr = "var iV_d0 = stackalloc long[{0}] {{ {1} }};\r\nvar iV = System.Runtime.CompilerServices.Unsafe.Read<Vector<long>>(iV_d0);";
                }
                else
                {
                    stackallocexpr = "var iV = new Vector<long>(stackalloc long[{0}] {{ {1} }});";
                }

                // set the vector index only if vectorization is present
                kernel.Add(new ConditionalExpression(
                    new CompoundExpression(stackallocexpr, new VectorLiteral(""), new VectorReplicateLiteral("{0}")),
                    new CodeLiteral("// Vector index omitted."),
                    new IsVectorizingCondition()));
            }

            // prepare vector specific loading method:
            if (context.GlobalInputs.Count() > 0 && (kernel.Flags & KernelFlags.NoVectorization) == 0)
            {
                // The helper buffer uses the first global input's element type and holds one
                // vector length of elements. It is written only when inputs exist and
                // vectorization is still allowed.
                var inpt = context.GlobalInputs[0].Type.Name;
                kernel.Add(new ConditionalExpression(
                    new CompoundExpression($"var VV = stackalloc {inpt}" + "[{0}];", new VectorLiteral("")),
                    new CodeLiteral("// Vector loader helper omitted."),
                    new IsVectorizingCondition()));
            }


            // reduction nodes hebdling proloug / support
            var foremostRoot = context.WorkingDimensions[0].ReductionNode as RootNode;
            if (foremostRoot != null)
            {
                // The predicate returns false for each node, so nothing is reported as a match. It
                // serves only to call VisitProlog on every IKernelPrologHook node in the tree.
                foremostRoot.Find<BaseNode>(n =>
                {
                    if (n is IKernelPrologHook)
                        (n as IKernelPrologHook).VisitProlog(kernel, foremostRoot, context, this);
                    return false;
                }, true);
            }


        }

        /// <summary>
        /// Takes the first global output's type as the candidate, so at least one output must
        /// exist. Returns null as soon as any output, input or generator array has a different
        /// Vector&lt;T&gt;.Count. For example, with 256-bit vectors a double output (4 lanes) and a
        /// float input (8 lanes) give null.
        /// </summary>
        private Type findProminentVectorElementType(WriterContext context)
        {
            var promOutType = context.GlobalOutputs[0].Type;
            var totalElementsInVector = getSupportedVectorCount(promOutType);
            // all ill inspect values there must support (and use) the sameTotalNumberOfElementsPerVector
            foreach (var n in context.GlobalOutputs.Concat(context.GlobalInputs).Concat(context.GlobalGeneratorArray))
            {
                if (getSupportedVectorCount(n.Type) != totalElementsInVector) return null;
            }
            return promOutType;
        }

        /// <summary>
        /// True when Vector&lt;T&gt; has as many lanes as the vector of promOutType; false for any
        /// type outside the ten listed primitives.
        /// </summary>
        private bool isTypeVectorCompatibleWith<T>(Type promOutType) where T : struct
        {
            var tvc = Vector<T>.Count;
            if (promOutType == typeof(double)) return Vector<double>.Count == tvc;
            if (promOutType == typeof(float)) return Vector<float>.Count == tvc;
            if (promOutType == typeof(uint)) return Vector<uint>.Count == tvc;
            if (promOutType == typeof(int)) return Vector<int>.Count == tvc;
            if (promOutType == typeof(long)) return Vector<long>.Count == tvc;
            if (promOutType == typeof(ulong)) return Vector<ulong>.Count == tvc;
            if (promOutType == typeof(short)) return Vector<short>.Count == tvc;
            if (promOutType == typeof(ushort)) return Vector<ushort>.Count == tvc;
            if (promOutType == typeof(sbyte)) return Vector<sbyte>.Count == tvc;
            if (promOutType == typeof(byte)) return Vector<byte>.Count == tvc;
            return false;
        }

        /// <summary>
        /// Returns the Vector&lt;T&gt;.Count lane count for ten primitive numeric types and -1 for
        /// any other type. With 128-bit vectors, for example, double gives 2, float 4 and byte 16.
        /// </summary>
        private int getSupportedVectorCount(Type elementType)
        {
            if (elementType == typeof(double)) return Vector<double>.Count;
            if (elementType == typeof(float)) return Vector<float>.Count;
            if (elementType == typeof(uint)) return Vector<uint>.Count;
            if (elementType == typeof(int)) return Vector<int>.Count;
            if (elementType == typeof(long)) return Vector<long>.Count;
            if (elementType == typeof(ulong)) return Vector<ulong>.Count;
            if (elementType == typeof(short)) return Vector<short>.Count;
            if (elementType == typeof(ushort)) return Vector<ushort>.Count;
            if (elementType == typeof(sbyte)) return Vector<sbyte>.Count;
            if (elementType == typeof(byte)) return Vector<byte>.Count;
            return -1;
        }

        /// <summary>
        /// Assembles the C# code for the call parameter struct definition required by the clr kernel
        /// 
        /// The code is inserted into the class definition of the compiled kernel.
        /// 
        /// All segment parameters (GridRanges, index arrays, constants,...) referenced by the kernels
        /// are passed along via an aggreegated struct instance. 
        /// 
        /// As a side effect, the clr kernel run signature is recorded into the given context for later 
        /// assembly by calling context instance. /// 
        /// </summary>
        /// <param name="context">Current compiler context</param>
        /// <param name="dkernel">Kernel instance</param>
        /// <remarks>This is persistent as part of the cache state of the JIT compiled class definition </remarks>
        internal static void CreateCLRPTDef(WriterContext context, DynamicKernel dkernel)
        {
            // In CLR ouput we generate input variables differently: this is done via the aggregated struct.
            // -- this restores the default parameter definition, even if not used. 
            if (dkernel.Parameters?.Count() == 0)
            {
                KernelWriterBase.CreateKernelParameterList(context, dkernel);
            }


            // de-serialization class def
            var lst = new List<string>();
            // Sequential layout keeps the fields in dkernel.Parameters order. The generated
            // BaseRun reads them through a CLRPTDef pointer and passes them to Run in that same
            // order.
            lst.Add(
@"[StructLayout(layoutKind:LayoutKind.Sequential)]
public unsafe struct CLRPTDef {");
            foreach (var ke in dkernel.Parameters)
            {
                // "BSD"-typed parameters are stored as long* fields, matching the long* used in
                // the kernel signature and in RunDef.
                if (ke.Type.StartsWith("BSD"))
                {
                    lst.Add(@"public long* " + ke.Name + ";");
                }
                else
                {
                    lst.Add(@"public " + ke.Type + " " + ke.Name + ";");
                }
            }
            lst.Add(@"}");
            context.CLRPTDef = String.Join("\r\n", lst);
        }

        /// <summary>
        /// Stores a delegate signature in context.RunDef with the same parameter order and
        /// BSD-to-long* mapping as the kernel method. Names keep their case, and the last optional
        /// parameter is named localMemory; delegate parameter names do not affect binding.
        /// </summary>
        internal static void CreateRunDef(WriterContext context, DynamicKernel dkernel)
        {
            if (dkernel.Parameters?.Count() == 0)
            {
                KernelWriterBase.CreateKernelParameterList(context, dkernel);
            }

            // function signature of kernel
            context.RunDef =
            @"
            public unsafe delegate void RunDef(
                " + String.Join(",\r\n", dkernel.Parameters.Select(p => (p.Type.StartsWith("BSD") ? "long*" : p.Type) + " " + p.Name)) + @",
                long gid0 = 0, 
                long localSize = 1,
                IntPtr localMemory = default(IntPtr));";
        }

        /// <summary>
        /// Stores the BaseRun override in context.BaseRunOverride. For each work item it loops over
        /// the indices from GID0*LocalSize up to min((GID0+1)*LocalSize, GlobalRange) and calls Run
        /// with each struct field, the index as gid0, LocalSize and a zero pointer. WICompleted is
        /// called once after the loop. For example, LocalSize 4, GlobalRange 10 and GID0 2 run i =
        /// 8 and i = 9.
        /// </summary>
        internal static void CreateBaseRunOverride(WriterContext context, DynamicKernel dkernel)
        {
            if (dkernel.Parameters?.Count() == 0)
            {
                KernelWriterBase.CreateKernelParameterList(context, dkernel);
            }

            // base implementation of BaseRun: compute all rematining input parameters and call the type
            // specialized run override with local defined all explicite settings
            // this is executed for each CLR work item
            context.BaseRunOverride =
            @"
            public override unsafe void BaseRun(object p) {

                CLRWorkItemContext P = (CLRWorkItemContext)p;
                CLRPTDef* pars = (CLRPTDef*)P.Context.SegmParamsBuffer;
                
                var end = Math.Min((P.GID0 + 1) * P.Context.LocalSize, P.Context.GlobalRange);
                for (var i = P.GID0 * P.Context.LocalSize; i < end; i++) {

                Run(
                    " + String.Join(",\r\n", dkernel.Parameters.Select(p => "pars->" + p.Name)) + @",
                    i, 
                    P.Context.LocalSize, 
                    (IntPtr)0); // disabled local memory, split dim is <= 0 !
                }
                P.Context.WICompleted(); 
            }";
        }

        #endregion
    }
}
