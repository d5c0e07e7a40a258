using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.Segments.OpenCL;
using System.Security;
using System.Threading;

namespace ILNumerics.Core.Segments {
    /// <summary>
    /// GPU execution path
    /// </summary>
    [SecuritySafeCritical]
    public partial class CLExecPath : PreparedExecutionPath {

        /// <summary>
        /// The OpenCL program used when running kernels.
        /// </summary>
        public Program Program;

        public Segment Segment;

        /// <summary>
        /// The command queue this kernels must be submited to.
        /// </summary>
        public CommandQueue CommandQueue;

        public ExecutionContext Context;

        /// <summary>
        /// Initializes a new instance of the <see cref="CLExecPath"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="segment">The segment.</param>
        /// <param name="commandQueue">The command queue.</param>
        /// <param name="program">The program.</param>
        /// <param name="context">The store description.</param>
        public CLExecPath(Device device, Segment segment, CommandQueue commandQueue, Program program,
            ExecutionContext context) : base (device, segment, context) {
            this.Segment = segment;
            this.Program = program;
            this.CommandQueue = commandQueue;
            this.Context = context;
        }

        /// <summary>
        /// Returns the kernel wrapped by this object.
        /// </summary>
        public override T GetKernel<T>() {
            return  Program.GetKernel() as T;
        }

        /// <summary>
        /// Disposes the current instance
        /// </summary>
        /// <param name="manual">if set to <c>true</c> this instance shall be freed manually.</param>
        override protected void Dispose(bool manual) {
            if (m_disposed) return;
            // The program is only disposed on a manual call; a finalizer run leaves it alone.
            if (manual) { // we may skip this if finalizer runs
                Program?.Dispose();
            }
            m_disposed = true;
        }

        internal override unsafe void Run(SegmentAwaiter awaiter) {
            Kernel k = Program.GetKernel();
            TransferCLKernelParameters(awaiter, k);
            
            ExecutionContext ctx = awaiter.Context;
            long gSize = ctx.SplitDimNode.GRange;
            long lSize = ctx.SplitDimNode.LRange;
            long cost = (long)ctx.DeviceCosts[Device.Index];
            ulong[] preferredMultiples = null;
            // Only for devices reporting a version below 200 and only when a local size above one
            // was asked for; then the local size is replaced by the device's first preferred
            // multiple.
            if (CommandQueue.Device.Version < 200 &&
                CommandQueue.Device.GetMaxWorkItemSizes(ref preferredMultiples) && lSize > 1) {
                lSize = (long)preferredMultiples[0];
                // Rounds the global size up to a whole number of local groups, e.g. gSize 1000
                // with lSize 64 gives ((999)/64+1)*64 = 1024, so the extra work items past the
                // real range also run.
                gSize = ((gSize - 1) / lSize + 1) * lSize; // scale up global buffer size to multiples of local buf size
            }
            
            // run the kernel:
            System.IntPtr localPtr = System.IntPtr.Zero;
            // The kernel is handed to the awaiter for release, so this method does not free it
            // itself.
            awaiter.RegisterCLObjectForRelease(k);

            // During the cost estimation pass the kernel goes to the device's profiling queue
            // instead of this path's own queue.
            if (awaiter.PreparedDevice.CostState == CostState.EstimationPass) {
                ((CLDevice)Device).CommandQueueProfile.Enqueue1DRangeKernel(k, gSize,
                    lSize, null, 0, &localPtr);
            } else {
                CommandQueue.Enqueue1DRangeKernel(k, gSize,
                    lSize, null, 0, &localPtr);
            }
            // The event written to localPtr by the enqueue call is passed on right away.
            awaiter.Site(localPtr, false); // site immediately
        }   

        /// <summary>
        /// Passes the metadata of given Storage object to the current kernel parameter stack.
        /// </summary>
        /// <param name="storage">The storage we want to use.</param>
        /// <param name="devIx">The device ix</param>
        /// <param name="eu">Helper structure</param>
        unsafe private static void pm(StorageLayer.IStorage storage, uint devIx, ref eu eu) {
            // Takes the buffer for the given device index; the kernel argument order is buffer
            // first, then its size descriptor, each advancing argCount.
            Buffer mem = (storage.GetHandlesInternal()[devIx] as Buffer);
            eu.kernel.SetArgument(eu.argCount++, mem);
            // Passes the size descriptor as raw memory: 3 longs plus 2 per used dimension, e.g. 2
            // dims gives 7 longs = 56 bytes.
            long* localPtr = storage.GetSizeInternal().GetBSD(false);
            eu.kernel.SetArgument(eu.argCount++, (System.IntPtr)localPtr, 
                (3 + eu.nDimsUsed * 2) * sizeof(long));
        }
        #region TransferKernelParameters
        // ILK assembles the kernel parameters the following way:
        // unknown number of storage objects identifier, followed by the pm (see above)
        // last parameters passed are semantically dependent on concrete implementation;
        // 
        // we assemble the list of parameters progressively while passing over the single operands.

        /// <summary>
        /// Helper structure. Bundles the vars required for kernel parameters progressive building.
        /// </summary>
        private struct eu {
            /// <summary>
            /// Carries the running argument index so successive operands append their parameters in
            /// order.
            /// </summary>
            public Kernel kernel;
            public uint argCount;
            public int nDimsUsed;
        }

        #endregion
    }
}
