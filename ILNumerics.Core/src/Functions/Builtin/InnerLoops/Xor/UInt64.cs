using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on ulong arrays; the base broadcasts.
    /// </summary>
    internal class UInt64 : BroadcastingLogicalBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        public UInt64() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
        protected override bool Operation(ulong a, ulong b) => (a != 0) != (b != 0);
    }
}
