namespace ILNumerics.Core.Segments.OpenCL {
    using ILNumerics.Core;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Security;
    using System.Threading;

    /// <summary>
    /// Base class for Platform, CLDevice and related classes.
    /// </summary>
    public abstract class CLObject : IDisposable {
        /// <summary>
        /// This routine releases a reference to the object referred to by 'objPtr'.
        /// Decrements the reference count by 1. 
        /// </summary>
        /// <param name="ptr">Pointer to the object. The pointer passed must not be null</param>
        /// <returns></returns>
        protected abstract int Release(IntPtr ptr);

        /// <summary>
        /// This routine increments the reference count  objObj  by 1. 
        /// </summary>
        /// <param name="ptr">Pointer to the object. The pointer passed must not be null</param>
        /// <returns></returns>
        protected abstract int Retain(IntPtr ptr);


        /// <summary>
        /// Return the current reference count of the object.
        /// </summary>
        public abstract uint ReferenceCount { get; }

        /// <summary>
        /// A unique identifier for this object
        /// </summary>
        public IntPtr ID {
            get {
                return m_id;
            }
        }
        // the id handle, gained from the unmanaged code
        protected IntPtr m_id = IntPtr.Zero;

        protected CLObject() { }

        /// <summary>
        /// Disposes the object
        /// </summary>
        public void Dispose() {
            // Dispose(true) always drops one native reference, regardless of how many times Retain
            // was called.
            Dispose(true);
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="disposing">Flag indicating whether the object needs to be disposed</param>
        protected virtual void Dispose(bool disposing) {
            // The handle is cleared atomically before the native release, so concurrent Dispose
            // calls release the unmanaged object at most once; only the caller whose exchange
            // succeeds calls Release.
            IntPtr oldId = m_id;
            // If oldId is already zero Release is not called, so a second Dispose is a no-op at
            // the native level.
            if(oldId != IntPtr.Zero && Interlocked.CompareExchange(ref m_id, IntPtr.Zero, oldId) == oldId) {
                Release(oldId); // can break, in theory           
            }
            // No finalizer is declared here, but suppressing finalization keeps derived classes
            // that add one from releasing the handle a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This routine increments the reference count. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// These APIs are often used in library functions. The user of the library functions can therefore pass in a command-queue, context or device that the library function may be unaware of.
        /// </para>
        /// <para>
        /// This API will return the <see cref="CLError.InvalidCommandQueue"/> error code if command_queue is not a valid command-queue. This API will return the <see cref="CLError.InvalidContext"/> error code if context is not a valid context. This API will return the <see cref="CLError.InvalidDevice"/> error code if device is not a valid device.
        /// </para>
        /// </remarks>
        public void Retain() {
            // The lock makes the zero check and the native retain one step, so a concurrent
            // Release cannot dispose the handle between them.
            lock(this) { // prevent multiple deallocation
                if(m_id == IntPtr.Zero) {
                    throw new ObjectDisposedException("This object is not initialized or is no longer available.");
                }
                Retain(m_id);
            }
        }

        /// <summary>
        /// This routine decrements the reference count. 
        /// </summary>
        /// <remarks>
        /// These APIs are often used in library functions. The user of the library functions can therefore pass in a command-queue, context or device that the library function may be unaware of.
        /// This API will return the <see cref="CLError.InvalidCommandQueue"/> error code if command_queue is not a valid command-queue. This API will return the <see cref="CLError.InvalidContext"/> error code if context is not a valid context. This API will return the <see cref="CLError.InvalidDevice"/> error code if device is not a valid device.
        /// </remarks>
        public void Release() {
            lock(this) {  // prevent multiple deallocation
                if(m_id == IntPtr.Zero) {
                    throw new ObjectDisposedException("This object is no longer available.");
                }
                // When this is the last reference, Dispose is used instead of a plain release so
                // that m_id is also reset to zero and later calls throw ObjectDisposedException.
                if(ReferenceCount > 1) { 
                    Release(m_id);
                } else {
                    Dispose();
                }
            }
        }


    }
}
