using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">complex</typeparam>
    public class Complex : BroadcastingBinaryBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        /// <summary>
        /// Shared instance for complex division; the input and output element types are both
        /// complex.
        /// </summary>
        public static Complex Instance = new Complex();
        protected override complex Operation(complex a, complex b) => KernelMath.Divide(a, b);
    }

}
