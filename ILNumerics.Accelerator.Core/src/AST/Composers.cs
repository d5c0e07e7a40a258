using System;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Creator methods for composer instances.
    /// </summary>
    public static class Composers {

        /// <summary>
        /// Creates a new composer instance for scalar code.
        /// </summary>
        /// <param name="ctx">Optional. The <see cref="WriterContext"/> to be used with the composer.</param>
        public static ScalarComposer Scalar(WriterContext ctx) {
            // The context is stored as given; a null context is accepted here and only fails later
            // where a composer reads Context.
            return new ScalarComposer() { Context = ctx };
        }

        /// <summary>
        /// Creates a new composer instance for CPU SIMD vectorized code.
        /// </summary>
        /// <param name="ctx">Optional. The <see cref="WriterContext"/> to be used with the composer.</param>
        public static CPUComposer CPU(WriterContext ctx) {
            return new CPUComposer() { Context = ctx };
        }

        /// <summary>
        /// Creates a new composer instance for GPU vectorized code.
        /// </summary>
        /// <param name="ctx">Optional. The <see cref="WriterContext"/> to be used with the composer.</param>
        public static GPUComposer GPU(WriterContext ctx)
        {
            return new GPUComposer() { Context = ctx };
        }

        /// <summary>
        /// Creates a new composer instance for CLR SIMD vectorized code.
        /// </summary>
        /// <param name="ctx">Optional. The <see cref="WriterContext"/> to be used with the composer.</param>
        public static CLRComposer CLR(WriterContext ctx) {
            return new CLRComposer() { Context = ctx };
        }

        /// <summary>
        /// Creates a new composer instance the SetSize kernel generator.
        /// </summary>
        /// <param name="ctx">Optional. The <see cref="WriterContext"/> to be used with the composer.</param>
        public static SetSizeComposer SetSize(WriterContext ctx) {
            return new SetSizeComposer() { Context = ctx };
        }

        /// <summary>
        /// Creates a new composer instance for V4 code.
        /// </summary>
        /// <param name="ctx">Optional. The <see cref="WriterContext"/> to be used with the composer.</param>
        public static LegacyComposer Legacy(WriterContext ctx)
        {
            return new LegacyComposer() { Context = ctx };
        }

        /// <summary>
        /// Gets an <see cref="ExpressionComposer"/> instance of a specific kind.
        /// </summary>
        /// <param name="kind">The kind of computation to be composed.</param>
        /// <param name="context">The <see cref="WriterContext"/> to be used with the composer.</param>
        /// <returns>A boring composer instance.</returns>
        public static ExpressionComposer GetExpComposer(SegmentKernelKind kind, WriterContext context) {
            // Only the three expression-based kinds map to an ExpressionComposer; Scalar, Legacy
            // and SetSize compose strings and are created through their own factory methods.
            switch (kind) {
                case SegmentKernelKind.CLR: return new CLRComposer() { Context = context };
                case SegmentKernelKind.GPU: return new GPUComposer() { Context = context };
                case SegmentKernelKind.CPU: return new CPUComposer() { Context = context };
                // Any other kind, including Scalar, Legacy and SetSize, ends up here rather than
                // returning null.
                default: throw new ArgumentException("Composers.GetExpComposer() requires a 'kind' argument of 'CLR','CPU' or 'GPU'.");
            }
        }

    }
}
