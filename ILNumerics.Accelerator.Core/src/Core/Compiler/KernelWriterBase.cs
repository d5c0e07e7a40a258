/*
 * Emits the language-independent parts of a generated kernel as code expressions appended to a
 * DynamicKernel: the parameter list, the function header, #defines and the BSD struct typedef,
 * per-dimension strides, each array's start index, and the increment along the first working
 * dimension. All methods read the same WriterContext lists (global inputs, outputs, scalars,
 * generators, working dimensions) and build names from each node's variable name. The names one
 * method emits must therefore match those another uses: A and BSDA in the signature, bsda, astrK
 * and AID in the body. WriteFunctionSignature fills in the parameter list itself when it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using ILNumerics.Accelerator.AST;
using ILNumerics.Core.Segments;

namespace ILNumerics.Accelerator.Core.Compiler {
    /// <summary>
    /// Base class for concrete expression writers
    /// </summary>
    /// <remarks>
    /// KernelWriter base deals with anything which is independent from the actual 
    /// programming language, including for example: accessing nd array properties such 
    /// as shape, strides, types or the data buffer.  
    /// Hardware Architecture specific operations on the other hand are delegated to sub classes.
    /// </remarks>
    public abstract partial class KernelWriterBase : WriterBase  {

        #region kernel boilerplate 

        /// <summary>
        /// compile list of kernel arguments to write at the beginning of a kernel function
        /// </summary>
        /// <remarks>
        /// This list of "Parameter" structures contains all required information to form a 
        /// parameter qualifier list for the kernel function header.
        /// </remarks>
        public static void CreateKernelParameterList(WriterContext context, DynamicKernel dkernel) {

            // The order fixes the kernel signature: two entries per input, then two per output,
            // then the scalar variables, then wdim0, one length per working dimension and
            // chunkLen.
            var parameters = new List<Parameter>();

            // The two parameters X* x and BSD* BSDx are required for every input and output datacontainer;
            // where X is the variable name (letter) and BSD is its BasciShapeDescriptor (BSD-Struct)
            foreach (var par in context.GlobalInputs.Concat(context.GlobalOutputs)) {
                // Array parameters use the upper-cased variable name, so an input named a yields A
                // (a pointer to its mapped element type) and BSDA (its shape descriptor).
                // WriteInitIterationVars later finds the descriptors by their BSD type.
                var varName = par.GetVariableName().ToUpper();
                var typeName = context.MapScalarType(par.Type.FullName);

                parameters.Add(new Parameter(typeName + "*", varName, ParameterQualifiers.Global | ParameterQualifiers.Restrict));
                parameters.Add(new Parameter("BSD", "BSD" + varName, ParameterQualifiers.Constant));
            }
            foreach (var scalarVar in context.GlobalScalarVariables) { // these are actually just more DataNodes
                // Scalars are passed by value under their name as is, without the upper-casing
                // used for arrays.
                var varName = scalarVar.GetVariableName();
                var typeName = context.MapScalarType(scalarVar.Type.FullName);

                parameters.Add(new Parameter(typeName, varName, ParameterQualifiers.Constant));
            }

            // length params, used for indexing
            parameters.Add(new Parameter("long", "wdim0", ParameterQualifiers.Constant));
            foreach (var wd in context.WorkingDimensions) {
                parameters.Add(new Parameter("long", wd.Name + "Len", ParameterQualifiers.Constant));
            }
            parameters.Add(new Parameter("long", "chunkLen", ParameterQualifiers.Constant));

            dkernel.Parameters = parameters;
        }
        #endregion


        #region Index Calculation

        // NOTE: attention: every node s used as output has its own streides, etc. 
        //   and that might/may be different  for each node!
        public virtual void WriteInitStrides(DynamicKernel kernel, WriterContext context) {
            // Emits, for each working dimension K and each array a, a local long astrK holding a's
            // stride along that dimension. A BSD array holds the dimension count n at index 0, the
            // start index at 2, extents from 3 and strides from 3 + n. Which of the two literals
            // applies depends on whether the context's ArrayStyle equals ILNumericsV4.
            foreach (var wd in context.WorkingDimensions) {
                foreach (var input in context.GlobalInputs) {
                    if (input != null) {
                        string inputVarName = input.GetVariableName().ToLower();
                        // The first literal aligns the array's dimensions with the leading kernel
                        // dimensions. With n = 2 and K = 1, bsda[0] > 1 holds, so astr1 = bsda[1 +
                        // 3 + 2] = bsda[6], the stride of the array's dimension 1; arrays with
                        // fewer dimensions get stride 0 there.
                        kernel.Add(new ConditionalExpression(
                            new CodeLiteral(String.Format("long {0}str{1} = " +
                            "bsd{2}[0] > wdim{3} ? bsd{4}[wdim{5} + 3 + bsd{6}[0]] : 0;",
                            inputVarName, wd.Index, inputVarName, wd.Index, inputVarName, wd.Index, inputVarName)),
                            new CodeLiteral(String.Format("long {0}str{1} = " +
                            "wdim{2} + bsd{3}[0] >= ndims ? bsd{4}[wdim{5} + 3 + 2 * bsd{6}[0] - ndims] : 0;",
                            inputVarName, wd.Index, wd.Index, inputVarName, inputVarName, wd.Index, inputVarName)),
                            new ValueEqualsCondition(new ContextPropertyExpression("get_ArrayStyle"), "ILNumericsV4")
                            ));
                    }
                }
                // Outputs get the same two variants. The second aligns with the trailing kernel
                // dimensions: with n = 2, ndims = 3 and K = 1, 1 + 2 >= 3 holds and the stride is
                // bsd[1 + 3 + 4 - 3] = bsd[5], the stride of the array's dimension 0; leading
                // dimensions the array lacks get 0.
                foreach (DataNode output in context.GlobalOutputs) {
                    if (output != null) {
                        string outputVarName = output.GetVariableName().ToLower();
                        kernel.Add(new ConditionalExpression(
                            new CodeLiteral(String.Format("long {0}str{1} = " +
                            "bsd{2}[0] > wdim{3} ? bsd{4}[wdim{5} + 3 + bsd{6}[0]] : 0;",
                            outputVarName, wd.Index, outputVarName, wd.Index, outputVarName, wd.Index, outputVarName)),
                            new CodeLiteral(String.Format("long {0}str{1} = " +
                            "wdim{2} + bsd{3}[0] >= ndims ? bsd{4}[wdim{5} + 3 + 2 * bsd{6}[0] - ndims] : 0;",
                            outputVarName, wd.Index, wd.Index, outputVarName, outputVarName, wd.Index, outputVarName)),
                            new ValueEqualsCondition(new ContextPropertyExpression("get_ArrayStyle"), "ILNumericsV4")
                            ));
                    }
                }
                // Generators supply their own stride initialization, requested here for the CPU
                // kind whatever the target kind is.
                foreach (var gen in context.GlobalGeneratorArray) {
                    kernel.Add((gen as ILNumerics.Accelerator.AST.IArrayIterationInfoProvider).GetInitStrideExpression(SegmentKernelKind.CPU, wd));
                }
            }
        }

        /// <summary>
        /// Appends, for each array, an increment of its ID0 variable by its dimension-0 stride, and
        /// asks each generator to advance along WorkingDimensions[0], so at least one working
        /// dimension must exist.
        /// </summary>
        public static void WriteCloseExpression(DynamicKernel kernel, SegmentKernelKind kind, WriterContext context) {
            foreach (var arg in context.GlobalInputs) {
                string inputVarName = arg.GetVariableName();
                kernel.Add(new CodeLiteral(inputVarName.ToUpper() + "ID0 += " + inputVarName.ToLower() + "str0;"));
            }
            // Index 0 is left out; that same first output is the one WriteInitIterationVars reads
            // ndims from when BSD info is specialized.
            for (var i = 1; i < context.GlobalOutputs.Count; i++) { // skip retInfo
                var output = context.GlobalOutputs[i];
                if (output != null) {
                    var outputVarName = output.GetVariableName();
                    kernel.Add(new CodeLiteral(outputVarName.ToUpper() + "ID0 += " + outputVarName.ToLower() + "str0;"));
                }
            }
            foreach (var gen in context.GlobalGeneratorArray) {
                CodeExpression incrementExpression = gen
                    .GetIncreaseIterationVarExpression(SegmentKernelKind.CPU, context.WorkingDimensions[0]);
                kernel.Add(incrementExpression);
            }
        }

        #endregion

        #region Kernel structure [General]
        public virtual void WriteProlog(DynamicKernel kernel, SegmentKernelKind kind, WriterContext context) {
            // The debug comments listing split, vector and unroll settings are added only when the
            // context asks for them.
            if (context.PrintKernelParameters_State2) {
                kernel.Add(new CodeLiteral("// ====== Kernel State 2 Parameters =======")); 
                kernel.Add(new CodeLiteral($"// SplitDim: {context.SplitDim}"));
                kernel.Add(new CompoundExpression("// VectorIndex: {0}", new VectorDimIndexLiteral()));
                kernel.Add(new CompoundExpression("// VectorFactor: {0}", new VectorLiteral("", false, hideOne: false)));
                kernel.Add(new CompoundExpression("// UnrollIndex: {0}", new UnrollDimIndexLiteral()));
                kernel.Add(new CompoundExpression("// UnrollFactor: {0}", new UnrollFactorLiteral("", false)));
            }

            foreach (var wdim in context.WorkingDimensions) {
                // Every other working dimension becomes a compile-time constant, e.g. a dimension
                // named wdim1 with Value 2 gives #define wdim1 2.
                if (wdim.Name != "wdim0") { 
                    kernel.Add(new CodeLiteral(String.Format("#define {0} {1}", wdim.Name, wdim.Value.ToString())));
                }

            }
            foreach (var scalarConst in context.GlobalScalarConstants) {
                // A scalar constant becomes a #define with a type-decorated literal unless a
                // SizeDefinition node lies below it.
                if (scalarConst.Find<SizeDefinition>() == null) {
                    kernel.Add(new CodeLiteral(
                        "#define " +
                        scalarConst.GetVariableName() + " " + decorateLiteralType(scalarConst)));
                }
            }

            // The struct wraps 3 + 2 * NDims longs, the layout every bsd index in the generated
            // code assumes. The doubled braces stand for literal braces next to the {0}
            // placeholder, which is filled from a context property expression.
            kernel.Add(new CompoundExpression(@"
            typedef struct tag_BSD {{
                long BSD[3 + {0} * 2];
            }} BSD; 
            ", new ContextPropertyExpression("get_NDims")));
        }

        public virtual void WriteFunctionSignature(DynamicKernel kernel, SegmentKernelKind kind, WriterContext context) {
            // The list is built when it is missing or empty.
            if (kernel.Parameters == null || Enumerable.Count(kernel.Parameters).Equals(0)) 
                CreateKernelParameterList(context, kernel);

            // Joins the parameters, one per line, into an OpenCL __kernel header and leaves the
            // body's opening brace for the statements emitted afterwards.
            kernel.Add(new CodeLiteral("__kernel __attribute__((vec_type_hint(double4))) void " + kernel.Name + "(\r\n" +
                String.Join(",\r\n", kernel.Parameters) + ") {\r\n"
                ));
        }

        public virtual void WriteInitIterationVars(DynamicKernel kernel, SegmentKernelKind kind, WriterContext context) {
            // Non-CLR kernels take their flat work-item index from OpenCL's get_global_id(0); CLR
            // kernels use a gid0 variable instead.
            string globalId = kind != SegmentKernelKind.CLR ? "get_global_id(0)" : "gid0";
            if (context.SplitDim < 0)  // no offset: whole kernel state
                kernel.Add(new CompoundExpression("long i0 = " + globalId + "; //or: {0};",
                    new ParallelElementsStrideExpression(0)
                    ));

            var allParams = kernel.Parameters;
            // every in and output related BSD-struct is inside kernel scope available through an additional entrance pointer
            // note: every BSD parameter is a pointer inside the argument list already. Using &BSDx would therefore obtain a pointer 
            //       on the pointer, which is not accepted by opencl, due to different address spaces. Instead, using BSD1
            //       directly automatically decays to a pointer which is in the right address space. |BSDxxx passed as pointer
            //       directly works for CPU!
            foreach (var param in allParams) {
                // Each BSD argument is a struct, so the local bsda is pointed at its array member:
                // parameter BSDA gives long* bsda = (long*)(&BSDA.BSD). CLR kernels get no such
                // alias.
                if (param.Type.StartsWith("BSD") && kind != SegmentKernelKind.CLR) {
                    kernel.Add(new CodeLiteral("long* " + param.Name.ToLower() + " = (long*)(&" + param.Name + ".BSD);"));
                }
            }

            // With SpecializeBSDInfo, the first output's dimension count comes from a parameter
            // property expression; otherwise it is read at run time from entry 0 of the
            // return-info descriptor.
            if ((kernel.SpecializeFlags & KernelSpecialization.SpecializeBSDInfo) != 0)
            { 
                kernel.Add(new CompoundExpression("const long ndims = {0};", 
                    new ParameterPropertyExpression(
                        context.GlobalOutputs[0].ParameterIndex, ParameterPropertyKinds.Dims, -1, context.GlobalOutputs[0].ID)));
            } else {
                kernel.Add(new CodeLiteral("long ndims = " + context.ReturnInfoBSDName + "[0];"));
            }

            foreach (var input in context.GlobalInputs) {
                if (input != null) {
                    string inputVarName = input.GetVariableName();
                    // The start index AID comes either from a specialized parameter property
                    // expression or from entry 2 of the array's descriptor; the loop below adds
                    // stride times position to it.
                    if ((kernel.SpecializeFlags & KernelSpecialization.SpecializeBSDOffset) != 0) {
                        kernel.Add(new CompoundExpression("long " + inputVarName.ToUpper() + "ID = {0};", new ParameterPropertyExpression(
                            input.ParameterIndex, ParameterPropertyKinds.Data, -1, input.ID)));
                    } else {
                        kernel.Add(new CodeLiteral("long " + inputVarName.ToUpper() + "ID = bsd" + inputVarName.ToLower()
                            + "[2];"));
                    }
                }
            }
            foreach (var output in context.GlobalOutputs) {
                if (output != null) {
                    string outputVarName = output.GetVariableName();
                    if ((kernel.SpecializeFlags & KernelSpecialization.SpecializeBSDOffset) != 0) {
                        kernel.Add(new CompoundExpression("long " + outputVarName.ToUpper() + "ID = {0};", new ParameterPropertyExpression(
                            output.ParameterIndex, ParameterPropertyKinds.Data, -1, output.ID)));
                    } else {
                        kernel.Add(new CodeLiteral("long " + outputVarName.ToUpper() + "ID = bsd" + outputVarName.ToLower()
                            + "[2];"));
                    }
                }
            }

            foreach (var gen in context.GlobalGeneratorArray) {
                CodeExpression init = gen.GetIndexInitializationExpression(kind);
                kernel.Add(init);
            }

            // Only unsplit kernels decompose i0 into per-dimension positions. For each dimension
            // di of the return-info shape, ind = f % s, where s is the extent at entry 3 + di, and
            // every array's ID grows by its stride times ind. Dimension wdim0 is skipped, so i0
            // enumerates positions outside the working dimension.
            if (context.SplitDim < 0) { // this is not, what we want, when we split!
                kernel.Add(new CodeLiteral("for (long f = i0, di = 0; di < ndims; di++) {"));
                kernel.Add(new CodeLiteral("long s = " + context.ReturnInfoBSDName + "[3 + di], ind = f % s;"));
                // Trace with a return shape of [4, 3], wdim0 = 0 and i0 = 2: at di = 0 the block
                // is skipped and f stays 2; at di = 1, s = 3 and ind = 2, so AID grows by twice
                // A's stride along dimension 1, and f becomes 0.
                kernel.Add(new CodeLiteral("if (di != wdim0) {"));

#region attach temporary results to iterationindex of current layer 
                foreach (var input in context.GlobalInputs) {
                    if (input != null) {
                        string inputVarName = input.GetVariableName().ToLower();
                        // An array adds nothing for a dimension it lacks. As in WriteInitStrides,
                        // the variants read stride entry 3 + di + n (leading alignment) or 3 + di
                        // + 2n - ndims (trailing alignment).
                        kernel.Add(new ConditionalExpression(new CodeLiteral("if (di < bsd" + inputVarName +
                                     "[0]) " + 
                                     inputVarName.ToUpper() + "ID += bsd" + inputVarName + "[3 + di + bsd" + inputVarName +
                                     "[0]] * ind;"),
                                     new CodeLiteral("if (di + bsd" + inputVarName +
                                     "[0] >= ndims) " +
                                     inputVarName.ToUpper() + "ID += bsd" + inputVarName + "[3 + di + 2 * bsd" + inputVarName +
                                     "[0] - ndims] * ind;"),
                                     new ValueEqualsCondition(new ContextPropertyExpression("get_ArrayStyle"), "ILNumericsV4")
                                     ));
                    }
                }
                foreach (var output in context.GlobalOutputs) {
                    if (output != null) {
                        string outputVarName = output.GetVariableName().ToLower();
                        kernel.Add(new ConditionalExpression(new CodeLiteral("if (di < " + "bsd" + outputVarName +
                                     "[0]) " +
                                     outputVarName.ToUpper() + "ID += bsd" + outputVarName + "[3 + di + bsd" + outputVarName +
                                     "[0]] * ind;"),
                                     new CodeLiteral("if (di + bsd" + outputVarName +
                                     "[0] >= ndims) " +
                                     outputVarName.ToUpper() + "ID += bsd" + outputVarName + "[3 + di + 2 * bsd" + outputVarName +
                                     "[0] - ndims] * ind;"),
                                     new ValueEqualsCondition(new ContextPropertyExpression("get_ArrayStyle"), "ILNumericsV4")
                                     ));
                    }
                }
#endregion

                if (context.SplitDim >= 0) // close scope introduced when asserting working dim state! 
                    kernel.Add(new CodeLiteral("}"));     // only for splitted kernels! if (di != wdim0) {

#region incr iteration vars, such as bsdxStr0[...] += bsdxStr0[...];
                foreach (var gen in context.GlobalGeneratorArray) {
                    CodeExpression incrementExpression = gen
                        .GetIndexIncrementationExpression(context, kind);
                    kernel.Add(incrementExpression);
                }
#endregion

#region divide current index by current working dimension bsdstr
                kernel.Add(new CodeLiteral("f/=s;"));
                if (context.SplitDim < 0) { // this is not, what we want, when we split!
                    // This brace closes the if (di != wdim0) block, so the generator increments
                    // and f /= s above run only for non-working dimensions; the next brace closes
                    // the for loop.
                    kernel.Add(new CodeLiteral("}"));
                }
#endregion
                kernel.Add(new CodeLiteral("}"));
            }
        }
        #endregion
    }
}
