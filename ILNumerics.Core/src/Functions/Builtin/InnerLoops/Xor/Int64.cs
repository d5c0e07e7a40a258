using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on long arrays; the base broadcasts.
    /// </summary>
    internal class Int64 : BroadcastingLogicalBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        public Int64() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Int64 Instance = new Int64();
        protected override bool Operation(long a, long b) => (a != 0) != (b != 0);
    }
}
