using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// An OpenCL program built from source code, holding one kernel function.
    /// </summary>
    [SecuritySafeCritical]
    public sealed class Program : CLObject {

        readonly string m_kernelName;

        /// <summary>
        /// Creates the program from <paramref name="sources"/> in <paramref name="context"/>; <paramref name="kernelName"/>
        /// names the kernel function that <see cref="GetKernel"/> hands out.
        /// </summary>
        public Program(Context context, string[] sources, string kernelName) {
            int err = 0;
            m_id = CL.clCreateProgramWithSource(context.ID, (uint)sources.Length, sources, IntPtr.Zero, ref err);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error creating the program for kernel '{kernelName}'.");
            }
            Context = context;
            m_kernelName = kernelName;
        }

        /// <summary>The context, in which the program was created.</summary>
        public Context Context { get; }

        /// <summary>
        /// Compiles and links the program for <paramref name="devices"/> with the compiler <paramref name="options"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The program failed to build (see <see cref="GetDeviceLog(CLDevice)"/>).</exception>
        public void Build(string options, CLDevice[] devices) {
            IntPtr[] ids = devices.Select(d => d.ID).ToArray();
            int err = CL.clBuildProgram(m_id, (uint)ids.Length, ids, options, IntPtr.Zero, IntPtr.Zero);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error building the program for kernel '{m_kernelName}' ({(ErrorCode)err}).");
            }
        }

        /// <summary>
        /// The log of the compiler from the last build for <paramref name="device"/>.
        /// </summary>
        public string GetDeviceLog(CLDevice device) {
            IntPtr size = IntPtr.Zero;
            int err = CL.clGetProgramBuildInfo(m_id, device.ID, ProgramBuildInfoNames.BUILD_LOG, IntPtr.Zero, IntPtr.Zero, ref size);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error retrieving the build log for device '{device.Name}'.");
            }
            IntPtr log = Marshal.AllocHGlobal(size);
            try {
                err = CL.clGetProgramBuildInfo(m_id, device.ID, ProgramBuildInfoNames.BUILD_LOG, size, log, ref size);
                if (err != CL.CL_SUCCESS) {
                    throw new ArgumentException($"{err}: Error retrieving the build log for device '{device.Name}'.");
                }
                return Marshal.PtrToStringAnsi(log);
            } finally {
                Marshal.FreeHGlobal(log);
            }
        }

        /// <summary>
        /// A new kernel object of the program's kernel function, which the caller releases.
        /// </summary>
        public Kernel GetKernel() {
            return new Kernel(this, m_kernelName);
        }

        protected override int Release(IntPtr ptr) => CL.clReleaseProgram(ptr);

        protected override int Retain(IntPtr ptr) => CL.clRetainProgram(ptr);

        public override unsafe uint ReferenceCount {
            get {
                uint count = 0;
                IntPtr size = IntPtr.Zero;
                CL.clGetProgramInfo(m_id, ProgramInfoNames.REFERENCE_COUNT, (IntPtr)sizeof(uint), (IntPtr)(&count), ref size);
                return count;
            }
        }
    }
}
