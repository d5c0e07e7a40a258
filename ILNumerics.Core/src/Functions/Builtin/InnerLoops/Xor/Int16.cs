using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on short arrays; the base broadcasts.
    /// </summary>
    internal class Int16 : BroadcastingLogicalBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        public Int16() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Int16 Instance = new Int16();
        protected override bool Operation(short a, short b) => (a != 0) != (b != 0);
    }
}
