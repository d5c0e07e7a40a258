/*
 * Holds a fixed piece of kernel source with no placeholders, plus helpers that build begin and end
 * marker comment lines.
 */
using System.Runtime.CompilerServices;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Encapsulates a piece of code which is represented as a literal string.
    /// </summary>
    public class CodeLiteral : CodeExpression {

        public CodeLiteral(string value) : base(value, false) { }

        protected internal CodeLiteral() { }
        
        /// <summary>
        /// Caller-info attributes fill in the calling member, file path and line, so the marker
        /// names both the section and the code that emitted it.
        /// </summary>
        internal static CodeExpression WriteStartMark(string name, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
            return new CodeLiteral(string.Format("// begin: <{0} by {1} from {2}, line:{3}>", name, memberName, sourceFilePath, sourceLineNumber));
        }
        internal static CodeExpression WriteEndMark(string name, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)  {
            return new CodeLiteral(string.Format("// end: <{0} by {1} from {2}, line:{3}>", name, memberName, sourceFilePath, sourceLineNumber));
        }
    }
}
