/*
 * Runs a segment's kernel on the host CPU by calling a managed kernel object once per work item,
 * and formats size descriptors as text. The constructor keeps the kernel and, when binary logging
 * is enabled, its generated source. Run finalizes the kernel parameters before looping over work
 * items, and Dispose drops the kernel reference.
 */
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments.Awaiter;
using System.Security;
using System.Threading;
using System;
using System.Text;
using ILNumerics.Core.StorageLayer;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.Segments {
    internal class CLRExecPath : PreparedExecutionPath {

        CLRKernelBase m_runnableKernel;

        internal CLRKernelBase RunnableKernel {get{return m_runnableKernel;}}

        public CLRExecPath (Device device, Segment segment, CLRKernelBase rkernel, ExecutionContext context) : base (device, segment, context) {
            m_runnableKernel = rkernel;
            if (context.BinloggingEnabled) {
                KernelSource = context.BuildKernel.GetCode(context);
            }
        }

        internal override void Run(SegmentAwaiter awaiter) {
            awaiter.FinalizeCLRKernelParameters();
            // With zero work items or a zero local size, no kernel runs and the awaiter is told
            // directly that the work is complete.
            if (awaiter.WICounter > 0 && awaiter.LocalSize > 0) {
                long gSize = awaiter.WICounter;
                for (long i = 0; i < gSize; ++i) {
                    // Each call gets a fresh context holding its global index; for example, a
                    // WICounter of 4 gives four calls with GID0 values 0 to 3.
                    var gwc = new CLRWorkItemContext() { GID0 = i, Context = awaiter};
                    m_runnableKernel.BaseRun(gwc);
                }
            } else
                awaiter.WICompleted(); // nothing to do ...
        }

        public unsafe static void BSD2StringShort(long* bsd, ref StringBuilder builder, int maxDims = 5) {
            long dims = *bsd;
            builder = builder ?? new StringBuilder();
            dims = Math.Min(dims, maxDims);
            // Reads the dimension count plus 3 + 2*dims values; for example, 2 dimensions gives 7
            // longs, and the default cap of 5 gives at most 13.
            dims = dims * 2 + 3;
            for (int i = 0; i < dims; ++i) {
                builder.Append(Marshal.ReadInt64((IntPtr)bsd + i * 8) + " ");
            }
        }


        internal unsafe static void Storage2StringShort<T>(Storage<T> A, ref StringBuilder builder, int maxDims = 5) {
            builder = builder ?? new StringBuilder();
            var handle = A.Handles[0] as NativeHostHandle;
            // Only the first handle is shown; its descriptor follows on the same builder.
            builder.AppendLine(handle.ShortDisplay());
            BSD2StringShort(A.S.GetBSD(), ref builder);
        }

        public override T GetKernel<T>() {
            return m_runnableKernel as T;
        }

        override protected void Dispose(bool manual) {
            if (m_disposed) return;
            if (manual) { // we may skip this if finalizer runs
                m_runnableKernel = null;
            }
            m_disposed = true;
        }
    }

    internal class CLRExecutor {
        public CLRExecutor () {
        }
      

    }
}
