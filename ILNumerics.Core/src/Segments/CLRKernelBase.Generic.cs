using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ILNumerics.Core.RT;

namespace ILNumerics.Core.Segments {

    /// <summary>
    /// Base of the CPU kernels of a segment. <typeparamref name="StructT"/> is the layout of the kernel's
    /// parameters in the awaiter's parameter buffer (per array a data pointer and a size descriptor
    /// pointer, then the scalars); <typeparamref name="RunT"/> is the delegate type of the kernel function,
    /// which is compiled from the kernel's code when the kernel is created.
    /// </summary>
    public abstract class CLRKernelBase<StructT, RunT> : CLRKernelBase where StructT : struct where RunT : Delegate {

        /// <summary>Size and number of array parameters of a parameter struct.</summary>
        public static class TypeInfo<S> where S : struct {
            public static readonly int Size = Unsafe.SizeOf<S>();
            /// <summary>Each array takes two pointer fields, the scalars none.</summary>
            public static readonly int NumArrayParameters = typeof(S).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Count(f => f.FieldType.IsPointer) / 2;
        }

        /// <summary>
        /// Offset, size and type of each field of <typeparamref name="StructT"/>, in the order of the fields.
        /// </summary>
        public static IList<(int offset, int size, Type type)> DetermineKernelParameterOffsets(object instance) {
            return typeof(StructT).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(f => (offset: (int)Marshal.OffsetOf(typeof(StructT), f.Name),
                              size: f.FieldType.IsPointer ? IntPtr.Size : Marshal.SizeOf(f.FieldType),
                              type: f.FieldType))
                .OrderBy(t => t.offset)
                .ToList();
        }

        /// <summary>A kernel without a compiled function (for the class that the compiler derives from it).</summary>
        protected CLRKernelBase(IList<(int offset, int size, Type type)> offsets) : base(offsets) { }

        /// <summary>
        /// A kernel whose function is compiled from the code of <paramref name="dkernel"/> for <paramref name="context"/>:
        /// the code holds a static method named like the kernel, of the signature <typeparamref name="RunT"/>.
        /// </summary>
        protected CLRKernelBase(IKernel dkernel, ExecutionContext context) : base(DetermineKernelParameterOffsets(null)) {
            Run = CLRKernelCompiler<RunT>.CompileKernel(dkernel.GetCode(context), dkernel.GetName(), this, context, Array.Empty<string>());
        }

        /// <summary>The compiled kernel function.</summary>
        public RunT Run { get; protected set; }

        public override int ParameterSize => TypeInfo<StructT>.Size;
    }
}
