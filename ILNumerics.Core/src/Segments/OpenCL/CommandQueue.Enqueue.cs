namespace ILNumerics.Core.Segments.OpenCL {
    using System;
    using System.Security;

    public sealed partial class CommandQueue {

        /// <summary>The reference count that OpenCL keeps for this queue.</summary>
        public override unsafe uint ReferenceCount {
            [SecuritySafeCritical]
            get {
                uint count = 0;
                IntPtr size = IntPtr.Zero;
                CL.clGetCommandQueueInfo(m_id, CommandQueueInfoNames.REFERENCE_COUNT, (IntPtr)sizeof(uint), (IntPtr)(&count), ref size);
                return count;
            }
        }

        /// <summary>
        /// Enqueues <paramref name="kernel"/> over <paramref name="global"/> work items in work groups of
        /// <paramref name="local"/> items (0: chosen by OpenCL), after the first <paramref name="nWait"/> events of
        /// <paramref name="waitList"/>. The event of the command is written to <paramref name="outEvent"/>.
        /// </summary>
        /// <exception cref="InvalidWorkgroupSizeException">The device does not accept the work group size.</exception>
        [SecuritySafeCritical]
        public unsafe void Enqueue1DRangeKernel(Kernel kernel, long global, long local, IntPtr[] waitList, int nWait, IntPtr* outEvent) {
            IntPtr globalSize = (IntPtr)global;
            IntPtr localSize = (IntPtr)local;
            int err;
            fixed (IntPtr* wait = waitList) {
                err = CL.clEnqueueNDRangeKernel(m_id, kernel.ID, 1, null, &globalSize, local > 0 ? &localSize : null,
                    (uint)nWait, nWait > 0 ? wait : null, outEvent);
            }
            if (err == CL.CL_INVALID_WORK_GROUP_SIZE) {
                throw new InvalidWorkgroupSizeException($"{err}: The work group size {local} is invalid for {global} work items on device '{Device.Name}'.");
            }
            if (err != CL.CL_SUCCESS) {
                throw new InvalidOperationException($"{err}: Error enqueueing the kernel on device '{Device.Name}'.");
            }
        }

        /// <summary>
        /// Enqueues reading <paramref name="size"/> bytes (uint.MaxValue: up to the end of the buffer) from
        /// <paramref name="buffer"/>, starting at byte <paramref name="offset"/>, into host memory at <paramref name="dest"/>,
        /// after the event <paramref name="startWait"/>, if given.
        /// </summary>
        /// <returns>The event of the command, which the caller releases.</returns>
        [SecuritySafeCritical]
        public unsafe IntPtr EnqueueReadBuffer(Buffer buffer, IntPtr dest, uint offset, uint size, bool blocking, IntPtr? startWait) {
            IntPtr wait = startWait ?? IntPtr.Zero;
            IntPtr evnt = IntPtr.Zero;
            int err = CL.clEnqueueReadBuffer(m_id, buffer.ID, blocking ? CL.CL_TRUE : CL.CL_FALSE, (IntPtr)offset, (IntPtr)byteCount(buffer, offset, size), dest,
                startWait.HasValue ? 1u : 0u, startWait.HasValue ? &wait : null, &evnt);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error reading from the buffer on device '{Device.Name}'.");
            }
            return evnt;
        }

        /// <summary>
        /// Enqueues writing <paramref name="size"/> bytes (uint.MaxValue: up to the end of the buffer) from host memory
        /// at <paramref name="src"/> into <paramref name="buffer"/>, starting at byte <paramref name="offset"/>, after the
        /// event <paramref name="startWait"/>, if given.
        /// </summary>
        /// <returns>The event of the command, which the caller releases.</returns>
        [SecuritySafeCritical]
        public unsafe IntPtr EnqueueWriteBuffer(Buffer buffer, IntPtr src, uint offset, uint size, bool blocking, IntPtr? startWait) {
            IntPtr wait = startWait ?? IntPtr.Zero;
            IntPtr evnt = IntPtr.Zero;
            int err = CL.clEnqueueWriteBuffer(m_id, buffer.ID, blocking ? CL.CL_TRUE : CL.CL_FALSE, (IntPtr)offset, (IntPtr)byteCount(buffer, offset, size), src,
                startWait.HasValue ? 1u : 0u, startWait.HasValue ? &wait : null, &evnt);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error writing to the buffer on device '{Device.Name}'.");
            }
            return evnt;
        }

        /// <summary>
        /// Enqueues copying the first <paramref name="size"/> bytes of <paramref name="source"/> into <paramref name="dest"/>
        /// (both in the context of this queue); if <paramref name="blocking"/>, waits until the copy has completed.
        /// </summary>
        /// <returns>The event of the command, which the caller releases.</returns>
        [SecuritySafeCritical]
        public unsafe IntPtr EnqueueCopyBuffer(Buffer source, Buffer dest, ulong size, bool blocking) {
            IntPtr evnt = IntPtr.Zero;
            int err = CL.clEnqueueCopyBuffer(m_id, source.ID, dest.ID, IntPtr.Zero, IntPtr.Zero, (IntPtr)(long)size, 0, null, &evnt);
            if (err == CL.CL_SUCCESS && blocking) {
                err = CL.clWaitForEvents(1, ref evnt);
            }
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error copying between buffers on device '{Device.Name}'.");
            }
            return evnt;
        }

        static long byteCount(Buffer buffer, uint offset, uint size) {
            return size == uint.MaxValue ? (long)buffer.Size - offset : size;
        }
    }
}
