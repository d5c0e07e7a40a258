using System;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// An OpenCL kernel object. (The segment runtime hands kernels to their awaiter for release; creating and
    /// running them is the OpenCL device classes' part.)
    /// </summary>
    public partial class Kernel : CLObject {

        const uint CL_KERNEL_REFERENCE_COUNT = (uint)KernelInfoNames.REFERENCE_COUNT;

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
