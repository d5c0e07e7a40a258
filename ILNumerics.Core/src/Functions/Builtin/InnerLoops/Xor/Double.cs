using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on double arrays; the base broadcasts.
    /// </summary>
    internal class Double : BroadcastingLogicalBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        public Double() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Double Instance = new Double();
        protected override bool Operation(double a, double b) => (a != 0) != (b != 0);
    }
}
