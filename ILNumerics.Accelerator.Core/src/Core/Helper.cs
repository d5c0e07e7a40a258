/*
 * Helpers for code generation: one maps CLR scalar type names to OpenCL C type names, the other
 * picks the element type of a segment from its context or, failing that, from its AST.
 */
using System;
using System.Linq;
using ILNumerics.Accelerator.AST;

namespace ILNumerics.Accelerator.Core {
    public static class Helper {
        public static string MapCLR2OCLScalarType(string name) {
            int lastPt = name.LastIndexOf('.');
            // Only the part after the last dot is matched, so "System.Int32" and "Int32" both give
            // "int".
            if (lastPt >= 0) name = name.Substring(lastPt+1);
            switch (name) {
                case "Int64":
                    return "long";
                case "Int32":
                    return "int";
                case "UInt64":
                    return "ulong";
                case "UInt32":
                    return "uint";
                case "Single":
                    return "float";
                case "Int16":
                    return "short";
                case "UInt16":
                    return "ushort";
                case "SByte":
                    return "char";
                case "Byte":
                    return "uchar";
                default:
                    // Other names are lower-cased, e.g. "System.Double" gives "double".
                    return name.ToLower();
            }
        }


        public static Type DetermineSegmentElementType(WriterContext context, BaseNode ast)
        {
            // Global inputs take precedence over outputs, and the AST is searched only when both
            // are empty.
            if (context.GlobalInputs.Count > 0) return context.GlobalInputs.ElementAt(0).Type;
            if (context.GlobalOutputs.Count > 0) return context.GlobalOutputs.ElementAt(0).Type;

            var op = ast.Find<OperationNode>(o => o != null, skip_1st:true);

            // If no OperationNode is found, op is null and this line throws
            // NullReferenceException.
            if (op.IsTypePreserving) return op.Type;
            else return op.InputType;
        }
    }
}
