using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of long addition.
    /// </summary>
    public class Int64Sat : BroadcastingBinaryBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        public Int64Sat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static Int64Sat Instance = new Int64Sat();
        protected override long Operation(long a, long b) => long.CreateSaturating((System.Int128)a + b);
    }
}
