using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of uint arrays.
    /// </summary>
    public class UInt32 : BroadcastingBinaryBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>>
    {
        public UInt32() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static UInt32 Instance = new UInt32();
        protected override uint Operation(uint a, uint b) => a + b;
    }
}
