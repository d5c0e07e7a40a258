using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on int arrays; the base broadcasts.
    /// </summary>
    internal class Int32 : BroadcastingLogicalBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        public Int32() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Int32 Instance = new Int32();
        protected override bool Operation(int a, int b) => (a != 0) != (b != 0);
    }
}
