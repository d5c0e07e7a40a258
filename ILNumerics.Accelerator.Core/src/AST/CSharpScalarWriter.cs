/*
 * Walks an expression tree through ASTIterator and emits C# source text for a scalar kernel. One
 * form is a full override method that reads its inputs from the awaiter's storages and writes its
 * outputs back. The other is an inline block that runs only when every global input is ready and
 * scalar, and that returns a newly created array. Visit pushes each node's code fragment onto a
 * stack; operator nodes pop their operands, so children must be visited before their parent. The
 * root's begin visit writes the opening and its end visit writes the closing, flushing any code
 * that reductions queued in context.EndGlobalSection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// A writer for a scalar c# kernel function
    /// </summary>
    public class CSharpScalarWriter : WriterBase, IVisitor
    {
        /// <summary>
        /// Indicates the default name of the emitted function.
        /// </summary>
        public const string SCALARFUNCTIONNAME = "ScalarFunction";

        /// <summary>
        /// The string builder which collects the emitted code fragments.
        /// </summary>
        public StringBuilder Builder { get; set; }

        /// <summary>
        /// A writer instance instance emitting a conditional scalar function call in c# code.
        /// </summary>
        public CSharpScalarWriter()
        {
            Builder = new StringBuilder();
        }

        /// <summary>
        /// A stack collecting expression fragments in the order they appear in the scalar tree.
        /// </summary>
        private Stack<string> ExpressionStack { get; set; } = new Stack<string>();

        /// <summary>
        /// Gets a value indicating whether the code emitted by this writer is supposed to be embedded to a
        /// scalar shortcut block or (in case it is false) a scalar function block.
        /// </summary>
        public bool IsScalarShortcutWriter { get; internal set; }

        /// <summary>
        /// The kind of kernel emitted by this writer.
        /// </summary>
        internal override SegmentKernelKind KernelKind
        {
            // Fixed kind: this writer only ever reports scalar kernels.
            get { return SegmentKernelKind.Scalar; }
        }

        void IVisitor.BeginVisit(WriterContext context, BaseNode node)
        {
            // Only the root node does work on begin visit; every other node is handled in Visit.
            if (node is RootNode root) {
                // Falls back to the default name and stores it on the context, so later steps read
                // the same name.
                if (string.IsNullOrEmpty(context.ScalarFunctionName))
                    context.ScalarFunctionName = SCALARFUNCTIONNAME;
                // Clears fragments left over from an earlier traversal, so the root's final pop
                // reads this tree's result.
                ExpressionStack.Clear();
                if (IsScalarShortcutWriter)
                {
                    // The shortcut form gets a conditional opening instead of a method signature;
                    // the signature must not be written as well.
                    this.WriteConditionalOpen(context, root);
                    return;
                }
                else
                {
                    WriteFunctionSignature(context, root);
                }
            }
        }

        private void WriteConditionalOpen(WriterContext context, RootNode r)
        {
            // when inlined: add conditional section around the emitted code
            var args = context.GlobalInputs.Select((i) =>
            {
                // Each input turns into a readiness check whose out variable is the lowercase name
                // that Visit pushes for that input; e.g. input "A" yields "A.IsReadyAndScalar(out
                // var a, ref neLd)". All checks share neLd by ref.
                return $"{i.GetVariableName().ToUpper()}.IsReadyAndScalar(out var {i.GetVariableName().ToLower()}, ref neLd)";
            });
            // neLd is declared before the condition because every check writes it and WriteClose
            // later passes it to the storage Create call.
            this.Builder.AppendLine("var neLd = 0u;");
            // Checks are joined with &&, so the block body runs only when all inputs pass. The
            // brace opened here is closed at the end of WriteClose.
            this.Builder.AppendLine("if (" + String.Join(" && ", args) + ") {");
        }

        internal static string Create(WriterContext context, RootNode r, bool scalarShortcut = false)
        {
            // Uses a fresh writer per call, so its Builder and expression stack start empty.
            var writer = new CSharpScalarWriter();
            writer.IsScalarShortcutWriter = scalarShortcut;
            // With no context given, a new one is created and bound to this writer.
            var ctx = context ?? new WriterContext(writer);
            ASTIterator.Iterate(r, writer, ctx, true);
            // Returns everything the begin, visit and end callbacks appended during the single
            // iteration.
            return writer.Builder.ToString();
        }

        private void WriteFunctionSignature(WriterContext context, RootNode node)
        {
            if (!IsScalarShortcutWriter) {
                var functionname = string.IsNullOrEmpty(context.ScalarFunctionName) ? SCALARFUNCTIONNAME : context.ScalarFunctionName;
                // The method's opening brace is left open here; WriteClose closes it after the
                // write-back code.
                this.Builder.Append($"public unsafe override void {functionname}(SegmentAwaiter awaiter) {{\r\n{this.DeclareLocalVariables(context)}\r\n");
            }
        }

        private string DeclareLocalVariables(WriterContext context)
        {
            var sb = new StringBuilder();
            for (int i =0; i< context.GlobalInputs.Count; i++)
            {
                InputArray input = context.GlobalInputs[i];
                var varname = input.GetVariableName();
                // Input i is read from InputStorages[i]: the read pointer is cast to the element
                // type and indexed at the storage's BaseOffset, giving one scalar local named in
                // lowercase.
                sb.AppendLine($"{input.Type.FullName} {varname.ToLower()} = (({input.Type.FullName}*)(awaiter.InputStorages[{i}].GetPointerForRead()))[awaiter.InputStorages[{i}].GetStorage().GetSizeInternal().BaseOffset];");
            }
            for (int i = 0; i < context.GlobalOutputs.Count; i++)
            {
                var output = context.GlobalOutputs[i];
                // Return arrays get no default declaration; WriteClose declares them with var from
                // the final expression.
                if (output is ReturnArray) {
                    continue;
                }
                var varname = output.GetVariableName();
                sb.AppendLine($"{output.Type.FullName} {varname.ToLower()} = default({output.Type.FullName});");
            }
            for (int i = 0; i < context.GlobalScalarVariables.Count; i++)
            {
                var scalar = context.GlobalScalarVariables[i];
                // Kernel arguments hold two slots per input and per output before the scalars;
                // e.g. 2 inputs, 1 output and scalar i = 0 gives index (1 + 2) * 2 + 0 = 6.
                var idx = (context.GlobalOutputs.Count + context.GlobalInputs.Count) * 2 + i;
                sb.AppendLine($"var {scalar.GetVariableName().ToLower()} = awaiter.GetKernelArgument<{scalar.Type.Name}>({idx});");
            }
            return sb.ToString();
        }

        void IVisitor.EndVisit(WriterContext context, BaseNode node)
        {
            // Only the root node's end triggers the closing code.
            if (!(node is RootNode)) {
                return;
            }
            WriteClose(context, node as RootNode);
        }

        private void EndWriteReturnArray(WriterContext context, ReturnArray r)
        {
            // Pops the top fragment as the return array's value, then flushes queued end-section
            // code in last-in, first-out order, one line per entry.
            this.Builder.AppendLine("var " + r.GetVariableName().ToLower() + " = " + this.ExpressionStack.Pop() + ";");
            while (context.EndGlobalSection.Count > 0)
            {
                var endexpr = context.EndGlobalSection.Pop();
                if (!string.IsNullOrEmpty(endexpr))
                {
                    this.Builder.AppendLine(endexpr ?? "");
                }
            }
        }

        private void WriteClose(WriterContext context, RootNode node)
        {
            // The top of the stack is the whole tree's expression once every node has been
            // visited.
            if (context.ReturnValue != null)
            {
                this.Builder.AppendLine("var " + context.ReturnValue.GetVariableName().ToLower() + " = "
                    + this.ExpressionStack.Pop() + "; ");
            }
            // Flushes code queued by reductions in last-in, first-out order, appended without line
            // breaks between entries.
            while (context.EndGlobalSection.Count > 0)
            {
                var endexpr = context.EndGlobalSection.Pop();
                if (!string.IsNullOrEmpty(endexpr))
                {
                    this.Builder.Append(endexpr ?? "");
                }
            }
            this.Builder.AppendLine();
            if (!IsScalarShortcutWriter) {
                // Each output, return arrays included, is written back only if its storage is
                // non-null and yields a write pointer. The value is cast to the element type,
                // stored at BaseOffset, and then BC_configureFinalize is called on the storage's
                // size.
                for (int i = 0; i<context.GlobalOutputs.Count; i++)
                {
                    DataNode output = context.GlobalOutputs[i];
                    var varname = output.GetVariableName().ToLower();
                    this.Builder.AppendLine($" if(awaiter.OutputStorages[{i}]?.GetPointerForWrite(out var {varname}P) ?? false) {{" +
                        $"(({output.Type.Name}*){varname}P)[awaiter.OutputStorages[{i}].GetStorage().GetSizeInternal().BaseOffset] = ({output.Type.Name}){varname}; " +
                        $"Helper.BC_configureFinalize(awaiter.OutputStorages[{i}].GetStorage().GetSizeInternal().GetBSD(true), null, 0);" +
                        "}");
                }
                // Closes the method brace opened by WriteFunctionSignature; the shortcut return
                // code below is not emitted.
                this.Builder.Append(Environment.NewLine + "}");
                return;
            }
            if (context.ReturnValue != null) {
                string ilstorage = "";
                // Boolean results go to LogicalStorage and all other types to a generic storage;
                // e.g. type Double gives "Storage<Double>".
                if (context.ReturnValue.Type.Name.ToLower().StartsWith("bool")) {
                    ilstorage = "LogicalStorage";
                } else {
                    ilstorage = $"Storage<{context.ReturnValue.Type.Name}>";
                }
                // Wraps the scalar result together with the neLd value collected by the readiness
                // checks into a storage and returns its array.
                this.Builder.AppendLine($"return ILNumerics.Core.StorageLayer.{ilstorage}.Create(({context.ReturnValue.Type.Name}){context.ReturnValue.GetVariableName().ToLower()}, neLd).GetRetArray();");
            }
            // Closes the conditional block opened in WriteConditionalOpen.
            this.Builder.AppendLine(Environment.NewLine + "}");
        }

        void IVisitor.Visit(WriterContext context, BaseNode node)
        {
            switch (node)
            {
                case UnaryNode u: {
                        // last result is input for current node:
                        var inputExpr = ExpressionStack.Pop();
                        // A null composed expression is pushed as an empty string, so the stack
                        // stays balanced for the parent.
                        var expr = u.GetComputationExpression<string>(inputExpr, Composers.Scalar(context));
                        ExpressionStack.Push(expr ?? "");
                        break;
                    }
                case BinaryNode b: {
                        // last 2 results are inputs for current node:
                        var rightExpr = ExpressionStack.Pop();
                        // The right operand is popped first because it was pushed last.
                        var leftExpr = ExpressionStack.Pop();
                        var expr = b.GetBinaryExpression<string>(leftExpr, rightExpr, Composers.Scalar(context));
                        // The parentheses keep operator precedence intact when this fragment is
                        // nested inside an outer expression.
                        ExpressionStack.Push($"({expr})");
                        break;
                    }
                case InputArray ia: {
                        // variable name:
                        this.ExpressionStack.Push(ia.GetVariableName().ToLower() ?? "");
                        break;
                    }
                case GeneratorNode g: {
                        // the generator node expression defines its variable name
                        var expr = g.GetComputationExpression(SegmentKernelKind.Scalar);
                        this.ExpressionStack.Push(expr ?? "");
                        break;
                    }
                case ScalarConstant sc: {
                        // constant:
                        if (sc.Parent is SizeDefinition || sc.Parent is GeneratorNode) {
                            break;
                        }
                        this.ExpressionStack.Push($"{sc.Value}");
                        break;
                    }
                case ScalarVariable v: {
                        // var name:
                        if (v.Parent is SizeDefinition || v.Parent is GeneratorNode) {
                            break;
                        }
                        this.ExpressionStack.Push(v.GetVariableName().ToLower() ?? "");
                        break;
                    }
                case ReductionNode rn:{
                        // last result is input for current node:
                        var inputExpr = ExpressionStack.Pop();
                        // A one-element list acts as an output slot through which the reduction
                        // can return setup code.
                        var initExpr = new List<string>() { "" };
                        var composer = Composers.Scalar(context);
                        // Tells the composer which of the two output forms is being written.
                        composer.IsScalarShortCut = this.IsScalarShortcutWriter;
                        var redExpr = rn.GetOuterReductionExpression<string>(inputExpr, "", composer, false, initExpr);
                        ExpressionStack.Push(redExpr ?? "");
                        if (!string.IsNullOrEmpty(initExpr[0])) {
                            // Non-empty setup code is queued for WriteClose, which emits it after
                            // the result assignment.
                            context.EndGlobalSection.Push(initExpr[0]);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
