using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of byte addition.
    /// </summary>
    public class ByteSat : BroadcastingBinaryBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        public ByteSat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static ByteSat Instance = new ByteSat();
        protected override byte Operation(byte a, byte b) => byte.CreateSaturating((System.Int128)a + b);
    }
}
