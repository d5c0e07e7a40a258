using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of uint addition.
    /// </summary>
    public class UInt32Sat : BroadcastingBinaryBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>>
    {
        public UInt32Sat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static UInt32Sat Instance = new UInt32Sat();
        protected override uint Operation(uint a, uint b) => uint.CreateSaturating((System.Int128)a + b);
    }
}
