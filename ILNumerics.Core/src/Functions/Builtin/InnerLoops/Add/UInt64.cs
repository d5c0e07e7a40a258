using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of ulong arrays.
    /// </summary>
    public class UInt64 : BroadcastingBinaryBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        public UInt64() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static UInt64 Instance = new UInt64();
        protected override ulong Operation(ulong a, ulong b) => a + b;
    }
}
