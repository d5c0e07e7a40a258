using System;

namespace ILNumerics.Core.MemoryLayer {
    /// <summary>
    /// Useful extension methods for memory management (e.g. veryfing internal states)
    /// </summary>
    public static class ExtensionMethods {

        /// <summary>
        /// returns true if the state handle is not pointing at an existing state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static bool IsEmpty(this IntPtr state) {
            // A zero handle counts as empty; any other value is taken as pointing at a state.
            return state == IntPtr.Zero;
        }
    }
}
