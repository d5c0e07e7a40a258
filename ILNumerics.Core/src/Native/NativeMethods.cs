/*
 * P/Invoke bindings to the kernel32 memory resource notification API:
 * CreateMemoryResourceNotification returns a handle for the chosen low or high memory condition,
 * which QueryMemoryResourceNotification then polls into resourceState. SetLastError lets failures
 * be read through Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ILNumerics.Core.Native {

    internal static class NativeMethods {

        internal enum MemoryResourceNotificationType {
            LowMemoryResourceNotification,
            HighMemoryResourceNotification
        }

        [DllImport("kernel32", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern IntPtr CreateMemoryResourceNotification(
            MemoryResourceNotificationType notificationType);

        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int QueryMemoryResourceNotification(
            IntPtr resourceNotificationHandle, out int resourceState);

    }

}
