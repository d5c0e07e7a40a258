using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on float arrays; the base broadcasts.
    /// </summary>
    internal class Single : BroadcastingLogicalBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        public Single() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Single Instance = new Single();
        protected override bool Operation(float a, float b) => (a != 0) != (b != 0);
    }
}
