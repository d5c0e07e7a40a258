using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on fcomplex arrays; the base broadcasts.
    /// </summary>
    internal class FComplex : BroadcastingLogicalBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        public FComplex() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static FComplex Instance = new FComplex();
        protected override bool Operation(fcomplex a, fcomplex b) => (a != default(fcomplex)) != (b != default(fcomplex));
    }
}
