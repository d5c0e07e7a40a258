using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using ILNumerics.Core.Segments;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Light weight object used to manage kernel code into strings.
    /// </summary>
    public class DynamicKernel : IKernel, ISectionHandler, IExpressionConsumer {

        /// <summary>
        /// The expressions
        /// </summary>
        private readonly List<CodeExpression> Expressions = new List<CodeExpression>();
        /// <summary>
        /// The vector dim
        /// </summary>
        private ParallelDim m_vectorDim = new ParallelDim();
        /// <summary>
        /// The unroll dim
        /// </summary>
        private ParallelDim m_unrollDim = new ParallelDim();
        /// <summary>
        /// The data dimensions
        /// </summary>
        private List<long> m_dataDimensions = new List<long>();
        /// <summary>
        /// The root kernel
        /// </summary>
        private DynamicKernel m_root;
        /// <summary>
        /// The specialize flags
        /// </summary>
        private SpecializeFlags m_specializeFlags;
        /// <summary>
        /// The consumers
        /// </summary>
        private Stack<IExpressionConsumer> m_consumers = new Stack<IExpressionConsumer>();

        /// <summary>
        /// Gets the number of working dimensions.
        /// </summary>
        /// <value>The number of working dimensions.</value>
        internal uint NumberOfWorkingDimensions => (uint)m_dataDimensions.Count();

        /// <summary>
        /// Expressions reported to the kernel go to the top of this stack; the constructor pushes
        /// the kernel itself, so the stack is never empty and Peek cannot throw.
        /// </summary>
        internal IExpressionConsumer CurrentConsumer { get => m_consumers.Peek(); }

        /// <summary>
        /// Gets the root.
        /// </summary>
        /// <value>The root.</value>
        internal  DynamicKernel Root => m_root ?? this;

        /// <summary>
        /// Gets or sets the specialize flags.
        /// </summary>
        /// <value>The specialize flags.</value>
        public  SpecializeFlags SpecializeFlags { 
            get {
                return m_specializeFlags;
            }
            set { m_specializeFlags = value; }
        }

        /// <summary>
        /// Gets the specialize flags.
        /// </summary>
        /// <returns>SpecializeFlags.</returns>
        public SpecializeFlags GetSpecializeFlags() {
            return SpecializeFlags;
        }

        /// <summary>
        /// Gets the data dimensions.
        /// </summary>
        /// <value>The data dimensions.</value>
        internal ReadOnlyCollection<long> DataDimensions => new ReadOnlyCollection<long>(m_dataDimensions);
        /// <summary>
        /// Adds the data dimension.
        /// </summary>
        /// <param name="dim">The dim.</param>
        internal void AddDataDimension(long dim) {
            m_dataDimensions.Add(dim);
        }
        /// <summary>
        /// The split dim
        /// </summary>
        private int m_splitDim = -2;
        /// <summary>
        /// Gets the split dim.
        /// </summary>
        /// <value>The split dim.</value>
        internal int SplitDim => m_splitDim;

        #region State

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public List<Parameter> Parameters { get; internal set; } = new List<Parameter>();

        /// <summary>
        /// Gets the current state flags for this kernel.
        /// </summary>
        /// <value>The flags.</value>
        public KernelFlags Flags { get; internal set; } = KernelFlags.Default;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the index of the reduction.
        /// </summary>
        /// <value>The index of the reduction.</value>
        internal int ReductionIndex { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        internal ExecutionContext Context { get; set; }

        /// <summary>
        /// Gets or sets the vectorization dimension.
        /// </summary>
        /// <value>The vector dim.</value>
        /// Index of dimension along vectorization is performed.
        public ParallelDim VectorDim {
            get { return m_vectorDim; }
            set { 
                m_vectorDim = value;
                m_vectorDim.Kernel = this;
            }
        }

        /// <summary>
        /// Gets or sets the unrolling dimension.
        /// </summary>
        /// <value>The unroll dim.</value>
        /// Index of dimension along unrolling is be performed.
        public ParallelDim UnrollDim { 
            get { return m_unrollDim; }
            set { 
                m_unrollDim = value;
                m_unrollDim.Kernel = this;
                }
        }

        /// <summary>
        /// Unrolling is active only with a factor above one and only while the unroll index is at
        /// or below the current reduction index of the root kernel.
        /// </summary>
        public bool Unrolling => UnrollDim?.Factor > 1 && UnrollDim?.Index <= GetReductionIndex();

        /// <summary>
        /// Unlike unrolling, any factor other than one counts as vectorizing, so zero or negative
        /// factors would pass here; GetCode replaces a factor of zero with one before code is
        /// written.
        /// </summary>
        public bool Vectorizing => VectorDim?.Factor != 1 && VectorDim?.Index <= GetReductionIndex();

        /// <summary>
        /// Gets the version of the compiler used to create this kernel. 
        /// </summary>
        /// <value>The version of the assembly which was used to create this kernel.</value>
        /// This is only available for kernel loaded from embedded resources and may indicate different problems.
        public Version CreatorVersion { get; private set; }

        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicKernel"/> class.
        /// </summary>
        /// <param name="name">Name to be used as unique identifier for this kernel.</param>
        public DynamicKernel(string name)  {
            // A null or empty name gets a GUID with dashes turned into underscores, so the name
            // stays a valid identifier in kernel source.
            Name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString().Replace('-', '_') : name;
            m_consumers.Push(this);
        }

        #endregion

        #region internal API

        /// <summary>
        /// Gets the expressions.
        /// </summary>
        /// <returns>List&lt;CodeExpression&gt;.</returns>
        internal List<CodeExpression> GetExpressions() {
            return Expressions;
        }

        /// <summary>
        /// Copies the properties.
        /// </summary>
        /// <returns>DynamicKernel.</returns>
        internal DynamicKernel CopyProperties() {
            // The copy keeps the configuration but no expressions, parameters or parameter
            // offsets; it points at the original root so reduction index changes stay shared.
            DynamicKernel copy = new DynamicKernel(Name);
            // The setters also set the copied dims' Kernel to the copy, so the dims must be copied
            // and not shared.
            copy.UnrollDim = UnrollDim.Copy();
            copy.VectorDim = VectorDim.Copy();
            // Always the top of the chain, never an intermediate copy, so every copy of copies
            // shares one ReductionIndex.
            copy.m_root = m_root ?? this;
            copy.m_dataDimensions.Clear();
            copy.m_dataDimensions.AddRange(m_dataDimensions);
            copy.Context = Context;
            copy.m_splitDim = m_splitDim;
            copy.m_specializeFlags = m_specializeFlags;
            copy.Flags = Flags;
            return copy;
        }

        List<long> m_parameterOffsets = new List<long>();
        public void SetOffsets(IEnumerable<long> offsets) {
            m_parameterOffsets = offsets.ToList();
        }
    
        public long GetParameterOffset(uint index) {
            // The index must be below the number of offsets passed to SetOffsets, or this throws.
            return m_parameterOffsets[(int)index];
        }

        internal CodeExpression GetLastExpression() {
            // Throws on a kernel with no expressions.
            return Expressions.Last();
        }

        public override string ToString() {
            return $"D:{DataDimensions.Count},U:{UnrollDim.Index}|{UnrollDim.Factor},V:{VectorDim.Index}|{VectorDim.Factor}";
        }

        /// <summary>
        /// Appends the specified expression as a child of this kernel.
        /// </summary>
        /// <param name="exp"></param>
        public void Add(CodeExpression exp) {
            // Null expressions are silently dropped, so counts after unpacking can be lower than
            // the stored count.
            if (exp == null)
                return;
            Expressions.Add(exp);
            // The expression takes this kernel as its context for placeholder filling; adding it
            // to a second kernel moves it there.
            exp.Kernel = this;
        }

        internal void AddRange(List<CodeExpression> expressions) {
            foreach (var exp in expressions) {
                if (exp == null)
                    continue;
                Expressions.Add(exp);
                exp.Kernel = this;
            }
        }

        /// <summary>
        /// Allows the unpacking of kernel throug its source code in a simple way.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DynamicKernel Unpack(string source) {
            // Text containing "kernel" is taken as plain source and wrapped in one literal;
            // anything else must be Base64 of the binary layout.
            if (source.Contains("kernel")) {
                var m = System.Text.RegularExpressions.Regex.Match(source,@"kernel .* ([a-zA-Z_]+)\(");
                // With no match the group value is empty and the constructor makes up a GUID name.
                var name = m.Groups?[1]?.Value;
                var retVal = new DynamicKernel(name);
                retVal.Add( new CodeLiteral(source));
                return retVal;
            }
            var data = System.Convert.FromBase64String(source);
            return Unpack(data);
        }

        /// <summary>
        /// Unpacks the specified kernel code.
        /// </summary>
        /// <param name="data">The kernel code.</param>
        /// <returns>Reconstructed DynamicKernel object.</returns>
        public static DynamicKernel Unpack(byte[] data) {
            DynamicKernel retVal = new DynamicKernel(null);
            using (var stream = new MemoryStream(data)) {
                using (var reader = new BinaryReader(stream)) {
                    // Start and length are read only to move past the header; they are not
                    // checked.
                    long start = reader.ReadInt64();
                    long length = reader.ReadInt64();
                    int compilerVersionMajor = reader.ReadInt32();
                    int compilerVersionMinor = reader.ReadInt32();
                    int compilerVersionBuild = reader.ReadInt32();
                    int compilerVersionRevision = reader.ReadInt32();
                    // fill version info structure
                    var bc = FileVersionInfo.GetVersionInfo(typeof(Array<double>).Assembly.Location);
                    retVal.CreatorVersion = new Version(compilerVersionMajor, compilerVersionMinor, compilerVersionBuild, compilerVersionRevision);
                    // A different major version rejects the whole kernel before any further field
                    // is read.
                    if (compilerVersionMajor != bc.FileMajorPart) {
                        // incompatible
                        throw new InvalidCastException($"Cannot load dynamic kernel from embedded resource. The version used to create this segment ({compilerVersionMajor}.{compilerVersionMinor}.{compilerVersionBuild}) is not compatible with the version installed ({bc}).");
                    }
                    // Minor or build differences are traced but still loaded; the revision is
                    // never compared.
                    if (compilerVersionMinor != bc.FileMinorPart ||
                        compilerVersionBuild != bc.FileBuildPart) {
                        // incompatible maybe
                        Trace.WriteLine($"Dynamic segment kernel loader: some segments have been built with another version of ILNumerics. Compiler version: {retVal.CreatorVersion}. Version installed: {bc}. This may not be an issue if version have been carefully selected. Otherwise, make sure to keep your project references up to-date!");
                    }
                    // The flags field exists only in data written at or after this version; older
                    // data goes straight to the name length.
                    if (retVal.CreatorVersion >= Version.Parse("6.0.149.3832")) {
                        retVal.Flags = (KernelFlags)reader.ReadUInt64();
                    } else {
                        retVal.Flags = KernelFlags.Default;
                    }
                    
                    int kernelNameLength = reader.ReadInt32();
                    // The name is stored as a byte count followed by UTF-16 bytes.
                    retVal.Name = Encoding.Unicode.GetString(reader.ReadBytes(kernelNameLength));
                    uint dataDimensionsCount = reader.ReadUInt32();
                    for (int i = 0; i < dataDimensionsCount; i++) {
                        retVal.m_dataDimensions.Add(reader.ReadInt64());
                    }
                    uint parameterCount = reader.ReadUInt32();
                    // The count is read as unsigned and cast to int; values above int.MaxValue
                    // become negative and the constructor throws.
                    retVal.Parameters = new List<Parameter>((int)parameterCount);
                    for (int i = 0; i < parameterCount; i++) {
                        retVal.Parameters.Add(Parameter.FromBytes(reader));
                    }
                    // Expressions follow last, each framed as written by CodeExpression.Save.
                    long exprCount = reader.ReadInt64();
                    for (int i = 0; i < exprCount; i++) {
                        CodeExpression exp = CodeExpression.Load(reader);
                        retVal.Add(exp);
                    }
                }
            }
            return retVal;
        }
        
        public override bool Equals(object obj) {
            // Only exact type matches compare equal, so a subclass never equals a DynamicKernel.
            if (object.Equals(obj, null) || obj.GetType() != this.GetType())
                return false;
            DynamicKernel d = obj as DynamicKernel;
            // Parameters, context, split dim and specialize flags are not compared, so kernels
            // differing only in them count as equal.
            if (Expressions.SequenceEqual(d.Expressions))
                if (UnrollDim.Factor.Equals(d.UnrollDim.Factor))
                    if (VectorDim.Factor.Equals(d.VectorDim.Factor))
                        if (UnrollDim.Index.Equals(d.UnrollDim.Index))
                            if (VectorDim.Index.Equals(d.VectorDim.Index))
                                if (m_dataDimensions.SequenceEqual(d.m_dataDimensions))
                                    if (Name.Equals(d.Name))
                                        if (Flags == d.Flags)
                                            return true;
            return false;
        }

        public override int GetHashCode() {
            int hash = 17;
            // Same fields as Equals, in a fixed order; overflow wraps under unchecked arithmetic.
            Expressions.ForEach(a => hash = hash * 23 + a.GetHashCode());
            m_dataDimensions.ForEach(a => hash = hash * 23 + a.GetHashCode());
            hash = hash * 23 + UnrollDim.Factor.GetHashCode();
            hash = hash * 23 + UnrollDim.Index.GetHashCode();
            hash = hash * 23 + VectorDim.Factor.GetHashCode();
            hash = hash * 23 + VectorDim.Index.GetHashCode();
            hash = hash * 23 + Name.GetHashCode();
            hash = hash * 23 + Flags.GetHashCode();
            return hash;
        }


        void IExpressionConsumer.Consume(CodeExpression expr) {
            if (object.Equals(expr, null))
                return; 
            // Expressions go to the innermost open section; only when no section is open are they
            // added here.
            if (CurrentConsumer == this) {
                Add(expr);
            } else {
                CurrentConsumer.Consume(expr);
            }
        }

        internal int GetReductionIndex() {
            // Reduction index lives on the root so copies and the original move it together.
            return Root.ReductionIndex;
        }

        internal void IncreaseReductionIndex() {
            Root.ReductionIndex++;
        }

        internal void DecreaseReductionIndex() {
            Root.ReductionIndex--;
        }
        
        void ISectionHandler.StartSection(IExpressionConsumer consumer) {
            var exp = consumer as CodeExpression;
            if (exp != null) {
                // The section expression is first handed to the enclosing consumer and only then
                // becomes the target, so it nests inside its parent.
                CurrentConsumer.Consume(exp);
            }
            m_consumers.Push(consumer);
        }

        void ISectionHandler.EndSection() {
            // The bottom entry is this kernel itself; popping it would make CurrentConsumer throw.
            if (m_consumers.Count == 1)
                throw new InvalidOperationException("DynamicKernel: consumer stack imbalance!");
            m_consumers.Pop();
        }
        #endregion

        #region IKernel implementation

        public string GetName() {
            return Name;
        }

        public string GetCode(ExecutionContext ctx=null, bool performChecks=true) {
            if (ctx != null) {
                // Configuring overwrites dims and flags from the context; with a null ctx the
                // existing configuration is used as is.
                ConfigureKernel(ctx);
            } else {
                if (Context == null)
                    throw new ArgumentNullException(nameof(ctx), "In order to write out a dynamic kernel object a valid execution context is required. Both, the current context of the kernel and the parameter 'ctx' were null.");
            }
            // Both checks compare against the number of data dimensions added; a kernel with no
            // data dimensions fails any index when checks are on.
            if (performChecks && VectorDim.Index >= NumberOfWorkingDimensions)
                throw new ArgumentException(string.Format("This kernel was configured to perform vectorization along working dimension #{0} but hosts only {1} working dimensions.", VectorDim.Index, NumberOfWorkingDimensions));
            if (performChecks && UnrollDim.Index >= NumberOfWorkingDimensions)
                throw new ArgumentException(string.Format("This kernel was configured to perform unrolling along working dimension #{0} but hosts only {1} working dimensions.", UnrollDim.Index, NumberOfWorkingDimensions));

            // Factors of zero become one so the placeholder code treats the dim as not vectorized,
            // while other values stay.
            if (VectorDim.Factor == 0)
                VectorDim.Factor = 1;
            if (UnrollDim.Factor < 1)
                UnrollDim.Factor = 1;

            StringBuilder sb = new StringBuilder();
            var prevIdx = ReductionIndex;
            var prevCtx = Context;
            try {
                // Rendering starts at reduction index -1 so Unrolling and Vectorizing are off for
                // dim 0 until a nested expression raises it.
                ReductionIndex = -1;
                Context = ctx ?? prevCtx;
                foreach (CodeExpression exp in Expressions) {
                    sb.AppendLine(exp.ToString());
                }
                return sb.ToString();
            } finally {
                // Restored even on exceptions so one rendering does not leave the root's reduction
                // state changed.
                ReductionIndex = prevIdx;
                Context = prevCtx;
            }
        }

        public string GetCode(ExecutionContext ctx=null) {
            return GetCode(ctx, true);
        }

        /// <summary>
        /// Configures the kernel based on an execution context.
        /// </summary>
        /// <param name="ctx">The execution context to use for building.</param>
        /// <remarks>
        /// <para>
        /// This switches the kernel into executable mode (from the 'special context'). It may fill 
        /// place holders with actual values from the execution context and may perform further
        /// code optimizations.
        /// </para></remarks>
        public void ConfigureKernel(ExecutionContext ctx)  {
            // set kernel properties
            m_vectorDim.Index = ctx.VDim.Value;
            // The CLR SIMD disabled flag overrides the context's vector length and forces factor
            // one.
            m_vectorDim.Factor = ctx.VLen.Value;
            if ((Flags & KernelFlags.CLRSIMDDisabled) != 0) {
                m_vectorDim.Factor = 1;
            }
            m_unrollDim.Index = ctx.UDim.Value;
            m_unrollDim.Factor = ctx.ULen.Value;
            m_splitDim = ctx.SplitDim.Value;
            m_specializeFlags = ctx.SpecializeFlags.Value;
            // prepare kernel context flags
            Flags &= KernelFlags.CLRSIMDDisabled;
            // save integer saturation behavior reported by the execution context, whether or not the SIMD disabled bit is set
            if (ctx.ArrayStyle == ArrayStyles.ILNumericsV4) {
                Flags |= KernelFlags.SaturateIntegerBinaryOpsEnabled;
            } else {
                Flags |= KernelFlags.SaturateIntegerBinaryOpsDisabled;
            }
            Context = ctx;
        }

        /// <summary>
        /// Gets the parameters to pass to a kernel function call.
        /// </summary>
        /// <returns>IEnumerable&lt;Parameter&gt;.</returns>
        /// <remarks>
        /// <para>
        /// In special context this may not return all available kernel parameters. This is possible if 
        /// not all possible variations of kernel execution context are considered. For example, if a
        /// specific dimension is not considered to be looped, the enclosing loop and all parameters
        /// associated with it, may be omitted. Note, this may brake kernel code executing in special
        /// context and may thus lead the user to believe that the kernel has some faults. Thus use
        /// with caution.
        /// </para></remarks>
        public IEnumerable<Parameter> GetParameters() {
            return Parameters;
        }

        /// <summary>
        /// Gets a string which uniquely identifies this kernel.
        /// </summary>
        /// <considerations>
        /// It is possible that different kernel codes will yield the same identifier. As a consequence
        /// the kernel source code must be matching too.
        /// </considerations>
        /// <returns>The name and loop arrangement of this kernel.</returns>
        public string GetIdentifier() {
            // Name plus both dim descriptions; the configured factors and indices decide which
            // variant this names.
            return Name + "_" + VectorDim.ToString() + "_" + UnrollDim.ToString();
        }
        #endregion
    }

}
