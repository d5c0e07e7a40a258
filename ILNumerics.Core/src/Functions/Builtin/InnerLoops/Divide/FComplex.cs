using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">fcomplex</typeparam>
    public class FComplex : BroadcastingBinaryBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        /// <summary>
        /// Shared instance for fcomplex division; the input and output element types are both
        /// fcomplex.
        /// </summary>
        public static FComplex Instance = new FComplex();
        protected override fcomplex Operation(fcomplex a, fcomplex b) => KernelMath.Divide(a, b);
    }

}
