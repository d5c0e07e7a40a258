using System;

namespace ILNumerics.Accelerator.AST {

    /// <summary>
    /// Base class for all code composers.
    /// </summary>
    /// <typeparam name="T">The type of resulting composite operations.</typeparam>
    /// <remarks>The Class brings together code fragments and composes the fragments into
    /// full blown operations.
    /// <para>Output language and syntax specifics are managed within derived classes. Usually
    /// the alternative solutions are created from the same base components.</para>
    /// </remarks>
    public abstract class Composer<T> : IComposer<T>
    {
        /// <summary>
        /// Combine the given code fragments with an operation.
        /// </summary>
        /// <param name="value">The operation to compose.</param>
        /// <param name="comp1">Left operand code.</param>
        /// <param name="comp2">Right operand code or null, if unary operation.</param>
        /// <returns>An oject representing the composed value.</returns>
        public abstract T Compose(string value, T comp1, T comp2);

        /// <summary>
        /// Gets the operation kind the composer was selected for.
        /// </summary>
        public abstract SegmentKernelKind Kind { get; }

        /// <summary>
        /// Gets or sets the current writer context for composing code.
        /// </summary>
        public WriterContext Context { get; set; }
    }

    /// <summary>
    /// Simple computations of scalar operations.
    /// </summary>
    /// <remarks>Primarily used as a fallback strategy (<see cref="RecursiveWriter.WriteScalar"/>).</remarks>
    public class ScalarComposer : Composer<string>
    {
        /// <summary>
        /// Create an expression for the scalar composer.
        /// </summary>
        /// <remarks>Should not be called.</remarks>
        public override string Compose(string value, string comp1, string comp2)
        {
            // The value is a format pattern: {0} takes comp1 and {1} takes comp2. With a null
            // comp2, a pattern that uses {1} gets an empty string there.
            return String.Format(value, comp1, comp2);
        }

        /// <inheritdoc/>
        public override SegmentKernelKind Kind { get { return SegmentKernelKind.Scalar; } }

        /// <summary>
        /// Gets or sets whether the scalar shortcut is used.
        /// </summary>
        public bool IsScalarShortCut { get; set; }
    }

    /// <summary>
    /// Legacy C# based kernel code (Version 4 code).
    /// </summary>
    /// <remarks>Primarily used as a fallback strategy (<see cref="RecursiveWriter.WriteLegacyOp"/>).</remarks>
    public class LegacyComposer : Composer<string>
    {
        /// <summary>
        /// Create an expression for the legacy composer.
        /// </summary>
        /// <remarks>Should not be called.</remarks>
        public override string Compose(string value, string comp1, string comp2)
        {
            // Same format rule as the scalar composer: {0} is comp1, {1} is comp2. Literal braces
            // in the pattern must be doubled or String.Format throws.
            return String.Format(value, comp1, comp2);
        }

        /// <inheritdoc/>
        public override SegmentKernelKind Kind { get { return SegmentKernelKind.Legacy; } }
    }

    /// <summary>
    /// Kernel that sets the size of the result variable.
    /// </summary>
    ///<remarks>Used in conjunction with the <see cref="CLRComposer"/> in the <see cref="RecursiveWriter.WriteSetSize"/>.</remarks>
    public class SetSizeComposer : Composer<string>
    {
        /// <summary>
        /// Create an expression for the legacy composer.
        /// </summary>
        /// <remarks>Should not be called.</remarks>
        public override string Compose(string value, string comp1, string comp2)
        {
            // Same format rule as the scalar composer: {0} is comp1, {1} is comp2.
            return String.Format(value, comp1, comp2);
        }

        ///<inheritdoc/>
        public override SegmentKernelKind Kind { get { return SegmentKernelKind.SetSize; } }
    }

    /// <summary>
    /// Base class for all kind of composers which act upon single operations
    /// (as compared to lists of those).
    /// </summary>
    /// <see cref="CodeExpression"/>
    /// <remarks>
    /// Many of the helper classes take a referece to a composer that works in the current
    /// target output language. This way embedded code fragments can be produced from 
    /// the same source code.
    /// </remarks>
	public abstract class ExpressionComposer : Composer<CodeExpression>
    {
    }

    /// <summary>
    /// Implementes methods to create CLR expressions using the supplied fragments.
    /// </summary>
    public class CPUComposer : ExpressionComposer
    {
        /// <inheritdoc />
        public override CodeExpression Compose (string value, CodeExpression comp1, CodeExpression comp2)
        {
            // The fragments are not formatted here; CompoundExpression keeps the pattern and its
            // operands, so the CPU, GPU and CLR composers differ only in their Kind.
            CompoundExpression res = new CompoundExpression(value, comp1, comp2);
            return res;
        }

        /// <inheritdoc/>
        public override SegmentKernelKind Kind { get { return SegmentKernelKind.CPU; } }
    }

    /// <summary>
    /// Implementes methods to create OpenCL C expressions using the supplied fragments.
    /// </summary>
    public class GPUComposer : ExpressionComposer
    {
        /// <inheritdoc />
        public override CodeExpression Compose(string value, CodeExpression comp1, CodeExpression comp2)
        {
            CompoundExpression res = new CompoundExpression(value, comp1, comp2);
            return res;
        }

        /// <inheritdoc/>
        public override SegmentKernelKind Kind { get { return SegmentKernelKind.GPU; } }
    }

    /// <summary>
    /// Implementes methods to create CLR expressions using the supplied fragments.
    /// </summary>
    public class CLRComposer : ExpressionComposer {
        /// <inheritdoc />
        public override CodeExpression Compose(string value, CodeExpression comp1, CodeExpression comp2) {
            CompoundExpression res = new CompoundExpression(value, comp1, comp2);
            return res;
        }

        /// <inheritdoc/>
        public override SegmentKernelKind Kind { get { return SegmentKernelKind.CLR; } }
    }

}
