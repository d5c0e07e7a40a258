namespace ILNumerics.Core.Segments.OpenCL {
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    public sealed partial class Context {

        /// <summary>The reference count that OpenCL keeps for this context.</summary>
        public override unsafe uint ReferenceCount {
            [SecuritySafeCritical]
            get {
                uint count = 0;
                IntPtr size = IntPtr.Zero;
                CL.clGetContextInfo(m_id, ContextInfoNames.REFERENCE_COUNT, (IntPtr)sizeof(uint), &count, ref size);
                return count;
            }
        }

        /// <summary>
        /// The property list that the context was created with (key/value pairs, ended by zero), or null if it has none.
        /// </summary>
        [SecuritySafeCritical]
        unsafe IntPtr[] getPropertiesInfo() {
            IntPtr size = IntPtr.Zero;
            int err = CL.clGetContextInfo(m_id, ContextInfoNames.PROPERTIES, IntPtr.Zero, null, ref size);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error retrieving the properties of the context.");
            }
            if (size == IntPtr.Zero) {
                return null;
            }
            IntPtr[] properties = new IntPtr[size.ToInt64() / IntPtr.Size];
            fixed (IntPtr* p = properties) {
                err = CL.clGetContextInfo(m_id, ContextInfoNames.PROPERTIES, size, p, ref size);
            }
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error retrieving the properties of the context.");
            }
            return properties;
        }

        /// <summary>
        /// Called by OpenCL on errors in this context: hands the error text and the private info on to the callback
        /// given on creation.
        /// </summary>
        [SecuritySafeCritical]
        void NotifyInternalImplementation(IntPtr errinfo, IntPtr privateInfo, IntPtr cb, IntPtr userData) {
            string errorInfo = Marshal.PtrToStringAnsi(errinfo);
            byte[] privateBytes = null;
            if (privateInfo != IntPtr.Zero) {
                privateBytes = new byte[cb.ToInt64()];
                Marshal.Copy(privateInfo, privateBytes, 0, privateBytes.Length);
            }
            m_callback?.Invoke(errorInfo, privateBytes, userData);
        }
    }
}
