using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on ushort arrays; the base broadcasts.
    /// </summary>
    internal class UInt16 : BroadcastingLogicalBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        public UInt16() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static UInt16 Instance = new UInt16();
        protected override bool Operation(ushort a, ushort b) => (a != 0) != (b != 0);
    }
}
