using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on complex arrays; the base broadcasts.
    /// </summary>
    internal class Complex : BroadcastingLogicalBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        public Complex() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static Complex Instance = new Complex();
        protected override bool Operation(complex a, complex b) => (a != default(complex)) != (b != default(complex));
    }
}
