using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.StorageLayer;
using OpenCL;

namespace ILNumerics.Core.Segments.OpenCL {
    [SecuritySafeCritical]
    public sealed class CLGPUDevice : CLDevice {

        #region construction & destruction

        /// <param name="queueFlags">Flags determining the command queues used when 
        /// creating command queues for this device</param>
        [SecuritySafeCritical]
        internal CLGPUDevice (IntPtr id, Context context, CommandQueueProperties queueFlags) 
            : base (id, context, MemoryPoolFactory, queueFlags) {

        }

        private static MemoryPool<MemoryHandle> MemoryPoolFactory(Device device) {
            // determine pool type to create: depends on Device support for SVM mode.
            if ((device as CLDevice).IsSVM)
                return new CLSharedMemoryPool (device, null);     // only one coexisting on SVM device
            return new DeviceMemoryPool (device, MemoryTypes.Device); // public base member managed, allow for multiple device pools
        }

        #endregion

        #region device specific

        [SecuritySafeCritical]
        public override MemoryHandle New<T> (ulong elementCount,
                                                   bool clear = false,
                                                   PoolSizePolicy policy = PoolSizePolicy.Regular) {
            // never clear memory by default. Safety checks should be done in upper layers.
            return MemoryPool.New (elementCount * Storage<T>.SizeOfT, clear, policy);
        }

        [SecuritySafeCritical]
        public override void CopyFromHost (MemoryHandle hostHandle, MemoryHandle deviceHandle, IntPtr offset,
                                           IntPtr length) {
            // With SVM, the device buffer is host memory, so no transfer is enqueued.
            if (IsSVM) return;                   // SVM: no further copy needed
            if (hostHandle.IsInvalid) 
                throw new ArgumentException ("A copy operation could not be completed, because the host handle was invalid (CLGPU device).");
            if (deviceHandle.IsInvalid)
                throw new ArgumentException ("A copy operation could not be completed, because the destination handle was invalid (CLGPU device).");
            NativeHostHandle hostLockHandle = hostHandle as NativeHostHandle; // got from InArray
            // prevent garbage collector interfering:
            deviceHandle.Retain (true);
            hostLockHandle.Retain(false);
            AwaiterBase destAwaiter = hostHandle.GetStateRetained();
            AwaiterBase sourceAwaiter = deviceHandle.GetStateRetained();
            // Device index 0 is the host, so this records a copy from host to this device.
            CopyAwaiter waitingState = CopyAwaiter.Create(0, Index);
            waitingState.StoreHandle(hostLockHandle, destAwaiter, false);
            waitingState.StoreHandle(deviceHandle, sourceAwaiter, true);
            // Starts the copy, which runs once the source's writer (if any) has completed.
            waitingState.ReleasePendingSize();
        }

        [SecuritySafeCritical]
        public override void CopyToHost (MemoryHandle deviceHandle, MemoryHandle hostHandle, IntPtr offset, 
                                         IntPtr length) {
            if (IsSVM) return; // SVM: no more copy needed

            if (hostHandle.IsInvalid) 
                throw new ArgumentException ("A copy operation could not be completed, because the host handle was invalid (CLGPU device).");
            if (deviceHandle.IsInvalid)
                throw new ArgumentException ("A copy operation could not be completed, because the destination handle was invalid (CLGPU device).");
            NativeHostHandle hostLockHandle = hostHandle as NativeHostHandle; // got from InArray
            // prevent GC interfering with the copy operation
            // locking of the host storage:
            deviceHandle.Retain (false);
            hostLockHandle.Retain (true);
            AwaiterBase deviceSourceAwaiter = deviceHandle.GetStateRetained();
            AwaiterBase hostSourceAwaiter = hostHandle.GetStateRetained();
            // This records a copy from this device to host index 0.
            CopyAwaiter waitingState = CopyAwaiter.Create(Index, 0);
            waitingState.StoreHandle(deviceHandle, deviceSourceAwaiter, false);
            waitingState.StoreHandle(hostLockHandle, hostSourceAwaiter, true);
            // Starts the copy, which runs once the source's writer (if any) has completed.
            waitingState.ReleasePendingSize();
        }

        [SecuritySafeCritical]
        public override void Copy (MemoryHandle sourceHandle, MemoryHandle destHandle, IntPtr offset, IntPtr length) {
            Buffer sourceHandleCL = sourceHandle as Buffer;
            Buffer destHandleCL = destHandle as Buffer;
            if (sourceHandleCL.IsInvalid) 
                throw new ArgumentException ("A copy operation could not be completed, because the host handle was invalid (CLGPU device).");
            if (destHandleCL.IsInvalid)
                throw new ArgumentException ("A copy operation could not be completed, because the destination handle was invalid (CLGPU device).");

            // The destination is retained as the written side and the source as the read side.
            // Each is stored with its own awaiter: the copy waits for the source's writer and
            // replaces the destination's state.
            sourceHandleCL.Retain (false);
            destHandleCL.Retain (true);
            AwaiterBase sourceAwaiter = sourceHandleCL.GetStateRetained ();
            AwaiterBase destAwaiter = destHandleCL.GetStateRetained ();
            CopyAwaiter waitingState = CopyAwaiter.Create (sourceHandle.Device.Index, destHandle.Device.Index);
            waitingState.StoreHandle (sourceHandleCL, sourceAwaiter, false);
            waitingState.StoreHandle (destHandleCL, destAwaiter, true);
            // Starts the copy, which runs once the source's writer (if any) has completed.
            waitingState.ReleasePendingSize();
        }

        [SecuritySafeCritical]
        public override void EnsureBuffer (CountableArray array) {
            // (2) this permits also copies between OpenCL managed buffers located on different devices,
            //     even in different contexts. They live in separate memory pools and no copy is needed
            //     between buffers
            if (array.CurrentDeviceIdx < 0) { // meaningless to ensure buffers without a host buffer present
                return;
            }
            if (array.IsOnDevice(this.Index)) {
                // no need to do anything, if the handle is already managed by this device.
                return;
            }
            // Host memory at slot 0 must exist first, because both branches build from it.
            if (!array.IsOnDevice(0)) {
                // create C# buffer and initiate copy
                Device[] devs = DeviceManager.GetDevices();
                devs[0].EnsureBuffer(array);
            }
            MemoryHandle sourceHandle = array[0];
            if (IsSVM) {
                // create cl SVM buffer
                var svmbuffer = SVMBuffer.Create (Context, this, MemoryFlags.READ_WRITE | MemoryFlags.USE_HOST_PTR, 
                                                 (long)sourceHandle.Length, sourceHandle as NativeHostHandle);
                // key: in array add svmbuffer on top of C# buffer - this keeps svmbuffer's ref count at 1!
                array.SetOrReplace (Index, svmbuffer);
                // release ourselves hold on the svmbuffer.
                svmbuffer.Release();
            } else { 
                // create device buffer and perform a copy
                MemoryHandle targetHandle = MemoryPool.New (sourceHandle.Length);
                // The extra retain keeps the target alive while the asynchronous copy runs.
                targetHandle.Retain(false);
                CopyFromHost (sourceHandle, targetHandle, IntPtr.Zero, (IntPtr)(long)targetHandle.Length);
                // ilnumerics will take care to 'collect' this handle after the copier has finished.
                array [Index] = targetHandle;
            }
            // This device now becomes the current holder of the array's data.
            array.CurrentDeviceIdx = Index; // ensure this hold
        }
        #endregion

        protected override void InitializeCosts() { }
    }
}
