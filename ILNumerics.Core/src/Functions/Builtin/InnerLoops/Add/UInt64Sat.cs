using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of ulong addition.
    /// </summary>
    public class UInt64Sat : BroadcastingBinaryBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        public UInt64Sat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static UInt64Sat Instance = new UInt64Sat();
        protected override ulong Operation(ulong a, ulong b) => ulong.CreateSaturating((System.UInt128)a + b);
    }
}
