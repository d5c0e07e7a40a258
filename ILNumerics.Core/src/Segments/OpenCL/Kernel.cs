using System;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// An OpenCL kernel object: a kernel function of a built <see cref="Program"/> with its arguments.
    /// </summary>
    public partial class Kernel : CLObject {

        const uint CL_KERNEL_REFERENCE_COUNT = (uint)KernelInfoNames.REFERENCE_COUNT;

        /// <summary>Creates a kernel object for the function <paramref name="name"/> of <paramref name="program"/>.</summary>
        /// <exception cref="ArgumentException">The program was not built or has no such function.</exception>
        public Kernel(Program program, string name) {
            int err = 0;
            m_id = CL.clCreateKernel(program.ID, name, ref err);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error creating the kernel '{name}'.");
            }
        }

        /// <summary>Sets the argument <paramref name="index"/> to the buffer object <paramref name="buffer"/>.</summary>
        public unsafe void SetArgument(uint index, Buffer buffer) {
            IntPtr mem = buffer.ID;
            SetArgument(index, (IntPtr)(&mem), IntPtr.Size);
        }

        /// <summary>Sets the argument <paramref name="index"/> to the <paramref name="size"/> bytes at <paramref name="value"/>.</summary>
        public void SetArgument(uint index, IntPtr value, int size) {
            int err = CL.clSetKernelArg(m_id, index, (IntPtr)size, value);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error setting the argument {index} of the kernel ({size} bytes).");
            }
        }

        protected override int Release(IntPtr ptr) => CL.clReleaseKernel(ptr);

        protected override int Retain(IntPtr ptr) => CL.clRetainKernel(ptr);

        public override unsafe uint ReferenceCount {
            get {
                uint count = 0;
                IntPtr size = IntPtr.Zero;
                CL.clGetKernelInfo(m_id, CL_KERNEL_REFERENCE_COUNT, (IntPtr)sizeof(uint), (IntPtr)(&count), ref size);
                return count;
            }
        }
    }
}
