using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on uint arrays; the base broadcasts.
    /// </summary>
    internal class UInt32 : BroadcastingLogicalBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>>
    {
        public UInt32() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static UInt32 Instance = new UInt32();
        protected override bool Operation(uint a, uint b) => (a != 0) != (b != 0);
    }
}
