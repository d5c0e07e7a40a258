using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on byte arrays; the base broadcasts.
    /// </summary>
    internal class Byte : BroadcastingLogicalBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        public Byte() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Byte Instance = new Byte();
        protected override bool Operation(byte a, byte b) => (a != 0) != (b != 0);
    }
}
