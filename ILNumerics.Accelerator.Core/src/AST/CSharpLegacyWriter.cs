/*
 * Generates the C# source of an LRun override that evaluates a segment's expression tree with
 * array operations. In info mode it instead produces a compact expression that shows inputs as
 * bracketed element type names. A post-order walk keeps expression strings on ExpressionStack:
 * leaves push variable names or literals, and operator and reduction nodes pop their operands and
 * push the expression built by Composers.Legacy. Outside info mode, BeginVisit on the root writes
 * the signature and local declarations, EndVisit on a ReturnArray assigns into the return
 * variable, and EndVisit on the root writes the closing code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;


namespace ILNumerics.Accelerator.AST
{
    public class CSharpLegacyWriter : WriterBase, IVisitor
    {
        #region Properties

        public StringBuilder Builder { get; set; }

        internal override SegmentKernelKind KernelKind => SegmentKernelKind.Legacy;

        public bool CreateInfoOnly { get; set; }

        Stack<string> ExpressionStack { get; set; } = new Stack<string>();

        /// <summary>
        /// Both strings are empty and are inserted verbatim at the start of the try block and
        /// before the return.
        /// </summary>
        string LoggingStart = "", LoggingEnd = "";
        #endregion

        public CSharpLegacyWriter ()
        {
            Builder = new StringBuilder();
            CreateInfoOnly = false;
        }

        #region IVisitor Implementation

        void IVisitor.BeginVisit(WriterContext context, BaseNode node)
        {            
            if (node is RootNode r)
            {
                ExpressionStack.Clear(); // <- leftover from an unsuccessful run before
                if (!CreateInfoOnly)
                {
                    WriteFunctionSignature(context, r);
                }
            }
        }

        internal static string Create(WriterContext context, RootNode r)
        {
            var writer = new CSharpLegacyWriter();
            var con = context ?? new WriterContext(writer);
            ASTIterator.Iterate(r, writer, con, true);
            return writer.Builder.ToString();
        }

        /// <summary>
        /// Info mode writes no signature or closing code; the output is just the root expression
        /// popped at the end.
        /// </summary>
        internal static string CreateInfo(WriterContext context, RootNode r)
        {
            var writer = new CSharpLegacyWriter();
            writer.CreateInfoOnly = true;
            var con = context ?? new WriterContext(writer);
            ASTIterator.Iterate(r, writer, con, true);
            return writer.Builder.ToString();
        }

        void WriteFunctionSignature(WriterContext context, RootNode node)
        {
            // Opens a try block that WriteClose finishes, so both must run for the output to
            // compile. When SaturateIntegerOps has a user value, the current setting is saved in
            // sio and overridden, and the finally restores it. ThreadIgnoreSegmentLocks is set
            // true here and reset to false there.
            Builder.Append(
@"public override bool LRun(SegmentAwaiter awaiter) {
" + LoggingStart + @"
" + (context.UserCodeSettings.SaturateIntegerOps.HasValue ? "var sio = Settings.SaturateIntegerOps;" : "") + @"
try { Settings.ThreadIgnoreSegmentLocks = true; 
" + (context.UserCodeSettings.SaturateIntegerOps.HasValue ? "Settings.SaturateIntegerOps = "+(context.UserCodeSettings.SaturateIntegerOps.Value ? "true;" : "false;") : "") + @"
" + declareLocalVariables(context) + @"
");
        }

        /// <summary>
        /// Locals are named by the uppercased variable name. Input and output storages are taken by
        /// position and cast with "as", so a storage of another element type gives null.
        /// </summary>
        string declareLocalVariables(WriterContext context)
        {
            var sb = new StringBuilder();
            // write all input array declarations
            for (int i = 0; i < context.GlobalInputs.Count; i++)
            {
                var arr = context.GlobalInputs[i];
                var arrVar = arr.GetVariableName();
                sb.AppendLine($"var {arrVar.ToUpper()} = awaiter.InputStorages[{i}].GetStorage() as Storage<{arr.Type.Name}>;");
            }
            // write all output array declarations
            for (int i = 0; i < context.GlobalOutputs.Count; i++)
            {
                var arr = context.GlobalOutputs[i];
                var arrVar = arr.GetVariableName();
                sb.AppendLine($"var {arrVar.ToUpper()} = awaiter.OutputStorages[{i}].GetStorage() as Storage<{arr.Type.Name}>;");
                if (arr != context.ReturnValue)
                {
                    // Each output other than the return value also gets an Array<T> local suffixed
                    // "l", which is assigned default(T) only when the storage is not null.
                    // WriteClose later clones that local's storage into the output and disposes
                    // it.
                    sb.AppendLine("Array<" + arr.Type.Name + "> " + arrVar.ToUpper() + "l = null; if (!object.Equals(" + arrVar.ToUpper() + ", null)) " + arrVar.ToUpper() + "l = default(" + arr.Type.Name + ");");
                }
            }
            // write all scalar argument declarations
            for (int i = 0; i < context.GlobalScalarVariables.Count; i++)
            {
                var arr = context.GlobalScalarVariables[i];
                var arrVar = arr.GetVariableName();
                // scalar variables start after all array arguments
                var pos = (context.GlobalOutputs.Count + context.GlobalInputs.Count) * 2 + i;
                sb.AppendLine($"var {arrVar.ToUpper()} = awaiter.GetKernelArgument<{arr.Type.Name}>({pos});");
            }
            return sb.ToString();
        }

        void IVisitor.EndVisit(WriterContext context, BaseNode node)
        {
            if (node is RootNode r)
            {
                if (CreateInfoOnly)
                {
                    Builder.Append(ExpressionStack.Pop() ?? "");
                }
                else
                {
                    WriteClose(context, r);
                }
                return;
            }
            if (node is ReturnArray retArr)
            {
                if (!CreateInfoOnly)
                    EndWriteReturnArray(context, retArr);
                return;
            }
        }

        void EndWriteReturnArray(WriterContext context, ReturnArray r)
        {
            var retVar = context.ReturnValue.GetVariableName().ToUpper();
            // The popped expression is the return array's subtree result, which is assigned into
            // the return variable through Assign2.
            Builder.AppendLine(retVar + ".Assign2(" + ExpressionStack.Pop() + ");");
        }

        void WriteClose(WriterContext context, RootNode node)
        {
            if (context.ReturnValue == null)
            {
                // Without a return value, the root expression is emitted as a bare statement.
                Builder.AppendLine(ExpressionStack.Pop() + ";");
            }
            // The stack is popped, so sections pushed last are written first; empty entries are
            // skipped.
            while (context.EndGlobalSection.Count > 0)
            {
                var part = context.EndGlobalSection.Pop();
                { if (!String.IsNullOrEmpty(part)) Builder.AppendLine((part ?? "")); }
            }
            for (int i = 0; i < context.GlobalOutputs.Count; i++)
            {
                var arr = context.GlobalOutputs[i];
                if (arr != context.ReturnValue)
                {
                    var arrVar = arr.GetVariableName().ToUpper();
                    // The null-conditional calls skip outputs whose "l" local stayed null because
                    // the storage was null.
                    Builder.AppendLine(arrVar+"l?.GetStorage().CloneTo("+arrVar+"); " + arrVar + "l?.Dispose();");
                }
            }
            Builder.AppendLine(LoggingEnd);
            Builder.AppendLine(

@"return true;
        } finally {
                Settings.ThreadIgnoreSegmentLocks = false;
                " + (context.UserCodeSettings.SaturateIntegerOps.HasValue ? "Settings.SaturateIntegerOps = sio;" : "") + @"
        }
}");
        }

        void IVisitor.Visit(WriterContext context, BaseNode node)
        {

            // computation or reduction nodes
            if (node is UnaryNode unary)
            {
                var operand = ExpressionStack.Pop();
                var res = unary.GetComputationExpression<string>(operand, Composers.Legacy(context));
                ExpressionStack.Push(res ?? "");
                return;
            }
            if (node is BinaryNode binary)
            {
                var right = ExpressionStack.Pop();
                var left = ExpressionStack.Pop();
                var res = binary.GetBinaryExpression<string>(left, right, Composers.Legacy(context));
                // Binary results are wrapped in parentheses so nesting keeps the intended
                // grouping; unary results are pushed unwrapped.
                ExpressionStack.Push("(" + res + ")");
                return;
            }

            // leafs, data, sinks
            if (node is InputArray input)
            {
                if (CreateInfoOnly)
                {
                    // Info mode shows an input by its element type, for example "[Double]".
                    ExpressionStack.Push("[" + input.Type.Name + "]");
                }
                else
                {
                    ExpressionStack.Push(input.GetVariableName().ToUpper() + ".AsRetArray()");
                }
                return;
            }
            if (node is GeneratorNode gen)
            {
                ExpressionStack.Push(gen.GetComputationExpression(SegmentKernelKind.Legacy) ?? "");
                return;
            }
            if (node is ScalarConstant scalar)
            {
                // Scalars under a SizeDefinition or a GeneratorNode push nothing. The generator
                // branch builds its expression without popping, so a pushed operand would stay on
                // the stack as a stray entry.
                if (scalar.Parent is SizeDefinition) return;
                if (scalar.Parent is GeneratorNode) return;
                ExpressionStack.Push(scalar.GetValueLiteralCSharp() ?? "");
                return;
            }
            if (node is ScalarVariable arg)
            {
                if (arg.Parent is SizeDefinition) return;
                if (arg.Parent is GeneratorNode) return;
                ExpressionStack.Push(arg.GetVariableName().ToUpper() ?? "");
                return;
            }
            if (node is ReductionNode red)
            {
                var inner = ExpressionStack.Pop();
                // The inner expression of the reduced subtree is popped and replaced by the whole
                // reduction expression.
                var result = red.GetOuterReductionExpression<string>(inner, "", Composers.Legacy(context), false, null);
                ExpressionStack.Push(result ?? "");
                return;
            }
        }

        #endregion
    }

}
