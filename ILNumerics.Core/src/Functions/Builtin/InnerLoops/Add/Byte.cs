using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of byte arrays.
    /// </summary>
    public class Byte : BroadcastingBinaryBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        public Byte() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static Byte Instance = new Byte();
        protected override byte Operation(byte a, byte b) => (byte)(a + b);
    }
}
