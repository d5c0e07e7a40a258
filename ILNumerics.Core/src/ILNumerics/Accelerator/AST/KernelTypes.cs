using System;

namespace ILNumerics.Accelerator.AST {

    /// <summary>
    /// Opens and closes nested sections of kernel code: expressions consumed while a section is open go
    /// into that section.
    /// </summary>
    public interface ISectionHandler {
        void StartSection(IExpressionConsumer consumer);
        void EndSection();
    }

    /// <summary>
    /// Takes kernel code expressions.
    /// </summary>
    public interface IExpressionConsumer {
        void Consume(CodeExpression expression);
    }

    /// <summary>
    /// Composes a value (a format with placeholders) with a component filling them.
    /// </summary>
    public interface IComposable<T> {
        T Compose(string value, T component);
    }

    /// <summary>
    /// Properties of a kernel, stored with its packed form.
    /// </summary>
    [Flags]
    public enum KernelFlags : ulong {
        Default = 0,
        /// <summary>The CPU kernel does not use SIMD vectors.</summary>
        CLRSIMDDisabled = 1,
        SaturateIntegerBinaryOpsEnabled = 2,
        SaturateIntegerBinaryOpsDisabled = 4,
        /// <summary>The kernel's arrays have no common vector width.</summary>
        NoVectorization = 8
    }

    /// <summary>
    /// The code of each kind of kernel code expression in a packed kernel: each member is named like the
    /// expression class it stands for (see <see cref="CodeExpression"/>.Load); 0 stands for none.
    /// </summary>
    public enum KernelCodes {
        None = 0,
        ArangeExpression,
        ArangeExpression0,
        AxisInfoExpression,
        CodeLiteral,
        CompoundExpression,
        CompoundUnrolledCode,
        CompoundVectorReplicateCode,
        ConditionalExpression,
        ContextPropertyExpression,
        DataDimensionInfoExpression,
        LogicalRelationalVectorType,
        ParallelElementsStrideExpression,
        ParallelIndexingLiteral,
        ParameterPropertyExpression,
        PropertyLiteral,
        ReductionIndexLiteral,
        UnrollDimIndexLiteral,
        UnrollFactorLiteral,
        UnrolledCode,
        UnrollingElementsStrideExpression,
        VariableReductionVectorUnrollExpression,
        VectorDimIndexLiteral,
        VectorLiteral,
        VectorReplicateLiteral
    }

    /// <summary>
    /// The properties of a kernel parameter that a <see cref="ParameterPropertyExpression"/> refers to.
    /// </summary>
    public enum ParameterPropertyKinds {
        /// <summary>Number of dimensions.</summary>
        Dims,
        /// <summary>Offset of the first element in the data buffer.</summary>
        Data,
        /// <summary>Stride along a working dimension.</summary>
        Stride
    }

    /// <summary>
    /// The <see cref="Core.Segments.SpecializeFlags"/> under which the kernel writers put values of the size
    /// descriptors into the kernel code as constants.
    /// </summary>
    public static class KernelSpecialization {
        /// <summary>The number of dimensions.</summary>
        public const Core.Segments.SpecializeFlags SpecializeBSDInfo = Core.Segments.SpecializeFlags.BSDsNDims;
        /// <summary>The offsets of the first elements.</summary>
        public const Core.Segments.SpecializeFlags SpecializeBSDOffset = Core.Segments.SpecializeFlags.BSDsOffsets;
    }

    /// <summary>
    /// A working dimension along which a kernel is vectorized or unrolled, and the factor of that.
    /// </summary>
    public class ParallelDim {

        /// <summary>Index of the working dimension.</summary>
        public uint Index { get; set; }

        /// <summary>Vector length or unroll factor (1: none).</summary>
        public uint Factor { get; set; } = 1;

        /// <summary>The kernel that this dimension belongs to.</summary>
        public DynamicKernel Kernel { get; set; }

        public ParallelDim Copy() {
            return new ParallelDim { Index = Index, Factor = Factor };
        }

        public override string ToString() {
            return Index + "x" + Factor;
        }
    }
}

namespace ILNumerics {

    using System.IO;
    using ILNumerics.Core.Segments;

    /// <summary>
    /// A parameter of a kernel function: its type, name and qualifiers.
    /// </summary>
    public class Parameter {

        public Parameter(string type, string name, ParameterQualifiers qualifiers) {
            Type = type;
            Name = name;
            Qualifiers = qualifiers;
        }

        public string Type { get; }
        public string Name { get; }
        public ParameterQualifiers Qualifiers { get; }

        /// <summary>Writes this parameter (type, name, qualifiers); <paramref name="pos"/> counts the bytes written.</summary>
        public void ToBytes(BinaryWriter writer, ref int pos) {
            long start = writer.BaseStream.Position;
            writer.Write(Type ?? "");
            writer.Write(Name ?? "");
            writer.Write((int)Qualifiers);
            pos += (int)(writer.BaseStream.Position - start);
        }

        public static Parameter FromBytes(BinaryReader reader) {
            var type = reader.ReadString();
            var name = reader.ReadString();
            return new Parameter(type, name, (ParameterQualifiers)reader.ReadInt32());
        }

        /// <summary>The parameter as declared in an OpenCL kernel signature, e.g. "__global double* restrict A" or "const long wdim0".</summary>
        public override string ToString() {
            string prefix = Qualifiers == ParameterQualifiers.__global || (Qualifiers & ParameterQualifiers.Global) != 0 ? "__global " 
                : Qualifiers == ParameterQualifiers.Const || (Qualifiers & ParameterQualifiers.Constant) != 0 ? "const " : "";
            return prefix + Type + ((Qualifiers & ParameterQualifiers.Restrict) != 0 ? " restrict " : " ") + Name;
        }
    }
}
