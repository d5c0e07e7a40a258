using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Segments.OpenCL {
    [SecuritySafeCritical]
    public sealed class CLCPUDevice : CLDevice {

        #region construction & destruction

        [SecuritySafeCritical]
        internal CLCPUDevice (IntPtr id, Context context, CommandQueueProperties queueFlags) 
            : base (id, context, MemoryPoolCreationDummy, queueFlags) {
            // These variables are set from the constructor, so they only reach an OpenCL runtime
            // that reads them after this point in the process.
            Environment.SetEnvironmentVariable ("CL_CONFIG_CPU_VECTORIZER_MODE", "1");
            Environment.SetEnvironmentVariable ("CL_CONFIG_USE_VECTORIZER", "False");      
        }

        /// <summary>
        /// Default initializer for the memory pool. Forwards the device that 
        /// was created by the construtor.
        /// </summary>
        /// <param name="device">This same device</param>
        /// <returns>Memory pool used on the device.</returns>
        [SecuritySafeCritical]
        private static CLSharedMemoryPool MemoryPoolCreationDummy (Device device) {
            // Every CPU device gets a shared memory pool, so host and device views refer to the
            // same memory and no pool choice depends on device capabilities.
            return new CLSharedMemoryPool (device, null);
        }

        #endregion

        #region device specific

        /// <summary>
        /// The byte count is elementCount times the element size, e.g. 1000 doubles give 8000
        /// bytes. The product is not checked for overflow.
        /// </summary>
        [SecuritySafeCritical]
        public override MemoryHandle New<T> (ulong elementCount,
                                                   bool clear = false,
                                                   PoolSizePolicy policy = PoolSizePolicy.Regular) {
            // never clear memory by default. Safety checks should be done in upper layers.
            return MemoryPool.New (elementCount * Storage<T>.SizeOfT, clear, policy);
        }

        [SecuritySafeCritical]
        public override void EnsureBuffer (CountableArray array) {
            // (2) this permits also copies between OpenCL managed buffers located on different devices,
            //     even in different contexts. They live in separate memory pools and no copy is needed
            //     between those.
            if (array.IsOnDevice(this.Index)) {
                // no need to do anything, if the handle is already managed by this device.
                array.CurrentDeviceIdx = this.Index;
                // The array already holds a handle for this device, so only the current device
                // index is updated.
                return;
            }
            // A negative current index means there is no data yet, so nothing is wrapped.
            if (array.CurrentDeviceIdx == this.Index || array.CurrentDeviceIdx < 0) {
                return;
            }
            Device[] devs = DeviceManager.GetDevices();
            MemoryHandle currentHandle = array[(uint)array.CurrentDeviceIdx];
            // The shared buffer is built over the host handle at slot 0, so host memory must exist
            // and hold the data before the wrap.
            if (!array.IsOnDevice(0)) {
                // create C# buffer and initiate copy
                var hostBuffer = devs[0].MemoryPool.New(currentHandle.Length, false, PoolSizePolicy.Regular);
                array.SetOrReplace(0, hostBuffer);
                // The current data is copied from the device that holds it into the new host
                // buffer, over its full length starting at offset zero.
                devs[array.CurrentDeviceIdx]
                    .CopyToHost(currentHandle, hostBuffer, IntPtr.Zero, (IntPtr)(long)hostBuffer.Length);
            }
            // create cl SVM buffer which surrounds that place then
            var svmbuffer = SVMBuffer.Create(this.Context, this, MemoryFlags.READ_WRITE | MemoryFlags.USE_HOST_PTR, 
                                             (long)(currentHandle.Length), array[0] as NativeHostHandle);
            // key: in array add svmbuffer on top of C# buffer - this keeps svmbuffer's ref count at 1!
            array.SetOrReplace(this.Index, svmbuffer);
            // release ourselve's hold on the svmbuffer.
            svmbuffer.Release();
        }

        [SecuritySafeCritical]
        public override void CopyFromHost (MemoryHandle hostHandle, MemoryHandle deviceHandle, IntPtr offset,
                                           IntPtr length) {
            // Device buffers on the CPU wrap host memory, so there is nothing to transfer.
            return; // no op for cpu
        }

        [SecuritySafeCritical]
        public override void CopyToHost (MemoryHandle deviceHandle, MemoryHandle hostHandle, IntPtr offset, 
                                         IntPtr length) {
            return; // no op for cpu
        }

        [SecuritySafeCritical]
        public override void Copy (MemoryHandle sourceHandle, MemoryHandle destHandle, IntPtr offset, IntPtr length) {
            Buffer src = sourceHandle as Buffer;
            Buffer dst = destHandle as Buffer;
            // Both buffers are retained before the copy state is registered. The copy awaiter then
            // holds both handles until it completes.
            src.Retain();
            dst.Retain();

            AwaiterBase dstAwaiter = destHandle.GetStateRetained();
            AwaiterBase srcAwaiter = sourceHandle.GetStateRetained();
            CopyAwaiter waitingState = CopyAwaiter.Create(sourceHandle.Device.Index, destHandle.Device.Index);
            waitingState.StoreHandle(sourceHandle, srcAwaiter, false);
            waitingState.StoreHandle(destHandle, dstAwaiter, true);
            // Starts the copy, which runs once the source's writer (if any) has completed.
            waitingState.ReleasePendingSize();
        }
        #endregion

        /// <summary>
        /// CPU devices use their own enqueuer type.
        /// </summary>
        internal override Enqueuer<T> CreateEnqueuer<T>() { return new ClCPUEnqueuer<T>(this); }

        protected override void InitializeCosts() { }
    }
}
