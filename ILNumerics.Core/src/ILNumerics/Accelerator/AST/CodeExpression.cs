using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Base class for all kernel code expression objects.
    /// </summary>
    /// this is a tree structure which will translate into the source code for the kernel. CodeExpression are general code fragments (text), which use common API to compose hierarchies.
    public abstract class CodeExpression : IComposable<CodeExpression> {

                /// <summary>
        /// The identifier counter
        /// </summary>
        private static long ExpressionsCounter = 0;

        /// <summary>
        /// The expression names
        /// </summary>
        private static IEnumerable<string> ExpressionNames = Enum.GetNames(typeof(KernelCodes));

        /// <summary>
        /// The kernel
        /// </summary>
        private DynamicKernel m_kernel;

        /// <summary>
        /// The value
        /// </summary>
        protected string m_value;

        /// <summary>
        /// Place fillable values as human readable messages.
        /// </summary>
        /// <value>The verbose message.</value>
        /// An example: value '{0}' gets filled with the unrolling factor, actually an integer like '2'. Now the verbose message is 'FactorUnroll'. In verbose mode, the expression translates to {FactorUnroll} and is still valid OpenCL kernel code.
        public string VerboseMessage { get; internal set; }


        /// <summary>
        /// Gets the value/code of the expression.
        /// </summary>
        /// <value>The code of the expression.</value>
        /// The code inside can have place holders for composite values (which are not known at the time of creation) in the style of composite formatting (e.g. '{0}').
        public virtual string Value {
            get { return m_value; }
            protected set { m_value = value; }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public long ID { get; private set; }
        /// <summary>
        /// Gets the identifiel key.
        /// </summary>
        /// <value>The identifier.</value>
        public long IDictionary { get; private set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance has place holders.
        /// </summary>
        /// <value><c>true</c> if this instance has place holders; otherwise, <c>false</c>.</value>
        /// Code expressions may have place holders. Place holders are indicated by the value '{x}', with an integer 'x'. During the composition of code expression hierarchies, the calling parts do not know all values necessary to fill the place holders. Therefore and since this is known at construction time, the {x} place holders are leaved in the code.
        public bool PlaceHolders { get; set; }

        /// <summary>
        /// Gets or sets the kernel override which is being used if this node is nested inside another kernel. 
        /// </summary>
        /// <value>The kernel.</value>
        public DynamicKernel KernelOverride { get; set; }

        /// <summary>
        /// Gets or sets the kernel.
        /// </summary>
        /// <value>The dimensions.</value>
        /// Building the code expression nodes is a decoupled process. However a node should know about some surrounding context inside the source code kernel, which it is about to appear within [*]. This information is applied and taken into effect later, during the composition of the expression trees. It governs, among others, the strings from place holders etc., so the code will contain actual values and come out syntactically valid for the parser. <remarks>[*] Example: a code expression may want to write out the current dimension, for which the kernel will be executed. Obviously when creating the kernel the dimension in question is not clear, as this information will be available later during the execution. We overcame this kind of situation by using place holders initially. They will later be replaced with actual values.</remarks>
        internal DynamicKernel Kernel {
            get {
                return KernelOverride ?? m_kernel;
            }
            set {
                m_kernel = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeExpression"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="placeholders">If set to 'true' "{#}" style place holder will remain in the source code. Set this to true, if much information is unknown at the time of construction (a line where the source must be completed later).</param>
        protected CodeExpression(string value, bool placeHolders = false)  {
            this.Value = value ?? "";
            this.PlaceHolders = placeHolders;
            // IDs are unique per process and thread safe; unpacked expressions overwrite them with
            // the stored ID.
            this.ID = Interlocked.Increment(ref ExpressionsCounter);
        }

        /// <summary>
        /// Gets the creator node.
        /// </summary>
        /// <returns>System.String.</returns>
        /// This is used during deveopment for diagnostic purposes.
        private string getCreatorNode() {
            var s = new StackTrace(2, true);
            var frames = s.GetFrames();
            for (int i = 0; i < frames.Length; i++) {
                var f = frames[i];
                if(f != null) {
                    var fileName = Path.GetFileNameWithoutExtension(f.GetFileName());
                    var methodName = f.HasMethod() ? f.GetMethod().Name : "-";
                    if (f.HasMethod() && f.GetMethod().DeclaringType.Assembly == typeof(CodeExpression).Assembly) {
                        continue; // skip all assembly internal calls
                    } else {
                        // first (non internal) method entry 
                        int line = f.GetFileLineNumber();
                        int col = f.GetFileColumnNumber();
                        return $"{fileName}:{methodName},({line}:{col})";
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeExpression"/> class.
        /// </summary>
        protected CodeExpression() {
            Value = "";
        }

        /// <summary>
        /// Implements a textual representation of the expression (source code).
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString() {
            return Value;
        }

        /// <summary>
        /// Loads the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>CodeExpression.</returns>
        /// <exception cref="ArgumentException"></exception>
        internal static CodeExpression Load(BinaryReader reader) {
            CodeExpression retVal = null;
            // The length is read only to advance the stream; the type's FromBytes decides how much
            // is consumed.
            int length = reader.ReadInt32();
            int code = reader.ReadInt32();
            if (code == (int)KernelCodes.None)
                return null;
            try {
                // The type is found by its enum name in this namespace, first in this assembly and
                // then in every loaded assembly.
                string classname = Enum.GetName(typeof(KernelCodes), code);
                classname = typeof(CodeExpression).Namespace + "." + classname;
                var type = typeof(CodeExpression).Assembly.GetType(classname);
                if (type == null) { // search in host's assemblies for kernel code classes
                    var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (var assembly in allAssemblies) {
                         type = assembly.GetType(classname);
                        if (type != null)
                            break;
                    }
                }

                // True allows the protected parameterless constructors that every loadable
                // subclass must have.
                retVal = Activator.CreateInstance(type, true) as CodeExpression;
            } catch (ArgumentException ae) {
                throw new ArgumentException(string.Format("Failed to unpack kernel. Invalid kernel code: {0}", code), ae);
            }
            retVal.FromBytes(reader);
            return retVal;
        }

        /// <summary>
        /// Saves the specified expression.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="exp">The expression.</param>
        /// <returns>System.Int64.</returns>
        internal static void Save(BinaryWriter writer, CodeExpression exp) {
            if(object.Equals(exp, null))  {
                // A null child is written as length 4 plus the None code, which Load turns back
                // into null.
                writer.Write((int)4);
                writer.Write((int)KernelCodes.None);
                return;
            }
            // we will write the start of this at the current position.
            // We will need to rewind after the length is known.
            var start = (int)writer.BaseStream.Position;
            var code = codeFromExpression(exp);
            // we do not know the length of the stream which will be required to write out the 
            // entire expression. So we write some values to save the space and rewind/fill
            // in later.
            writer.Write((int)0); // length
            writer.Write((int)code);
            
            int pos = 0;
            exp.ToBytes(writer, ref pos);
            int endPos = (int)writer.BaseStream.Position;
            try {
                writer.Seek(start, SeekOrigin.Begin);
                // The stored length is the body size only, excluding the length and code fields
                // themselves.
                writer.Write((int)pos);
            } finally {
                // Always return to the end so the next write appends instead of overwriting.
                writer.Seek(endPos, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Converts expression type to the byte code.
        /// </summary>
        /// <param name="exp">The exp.</param>
        /// <returns>System.Int32.</returns>
        private static int codeFromExpression(CodeExpression exp) {
            if (exp == null)
                return (int)KernelCodes.None;
            string expName = exp.GetType().Name.ToUpper();
            // Matching is case-insensitive on the class name; a type without a matching enum name
            // throws here.
            var enumName = ExpressionNames.First(
                n => {
                    return n.ToUpper() == expName;
                });
            return (int)(KernelCodes)Enum.Parse(typeof(KernelCodes), enumName);
        }

        internal virtual void ToBytes(BinaryWriter bytes, ref int pos) {
            // Looks like a size tag for the ID field; FromBytes reads it as the first value and
            // ignores it.
            bytes.Write((int)8);
            pos += 4;
            bytes.Write((long)ID);
            pos += 8;
            var data = Encoding.Unicode.GetBytes(m_value ?? "");
            bytes.Write(data.Length);
            pos += 4;
            bytes.Write(data, 0, data.Length);
            pos += data.Length;
            data = Encoding.Unicode.GetBytes(VerboseMessage ?? "");
            bytes.Write(data.Length);
            pos += 4;
            bytes.Write(data, 0, data.Length);
            pos += data.Length;
            // Size tag for the placeholder flag, likewise read and skipped.
            bytes.Write((int)4);
            pos += 4;
            bytes.Write(PlaceHolders ? 1 : 0);
            pos += 4;
        }

        internal virtual void FromBytes(BinaryReader bytes) {
            int length = bytes.ReadInt32();
            ID = bytes.ReadInt64();
            int vLength = bytes.ReadInt32();
            Value = Encoding.Unicode.GetString(bytes.ReadBytes(vLength));
            vLength = bytes.ReadInt32();
            VerboseMessage = Encoding.Unicode.GetString(bytes.ReadBytes(vLength));
            int dummy = bytes.ReadInt32();
            int placeHolders = bytes.ReadInt32();
            PlaceHolders = placeHolders == 0 ? false : true;
        }

        public override bool Equals(object obj) {
            if (obj == null || obj.GetType() != this.GetType())
                return false;
            if (this == obj)
                return true;
            var ce = obj as CodeExpression;
            // A verbose message counts only when this side has one; an empty one on this side
            // matches any.
            if (!string.IsNullOrEmpty(this.VerboseMessage) && !VerboseMessage.Equals(ce.VerboseMessage))
                return false;
            // The ID takes part, so two expressions with the same text from separate constructions
            // are not equal.
            if (ce.Value == this.Value &&
                ce.PlaceHolders == this.PlaceHolders &&
                ce.ID == this.ID)
                return true;
            else
                return false;
        }

        public override int GetHashCode() {
            int hash = 17 * ID.GetHashCode();
            hash = hash * 23 + PlaceHolders.GetHashCode();
            hash = hash * 23 + Value.GetHashCode();
            return hash;
        }

        public CodeExpression Compose(string value, CodeExpression component) {
            return new CompoundExpression(value, this, component);
        }

        /// <param name="writer">The tream.</param>
        /// <param name="value">The s.</param>
        /// <param name="pos">The pos.</param>
        public static void WriteString(BinaryWriter writer, string value, ref int pos)  {
            var str = Encoding.Unicode.GetBytes(value ?? "");
            writer.Write(str.Length);
            pos += 4;
            writer.Write(str, 0, str.Length);
            pos += str.Length;
        }

        /// <param name="reader">The tream.</param>
        public static string ReadString(BinaryReader reader)  {
            int l = reader.ReadInt32();
            return Encoding.Unicode.GetString(reader.ReadBytes(l));
        }


    }
}
