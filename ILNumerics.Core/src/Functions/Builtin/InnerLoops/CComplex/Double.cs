using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.CComplex {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">double</typeparam>
    /// <typeparam name="Ty">complex</typeparam>
    public class Double : BroadcastingOtherTypeBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        /// <summary>
        /// Shared instance that converts double input to complex output, so the output storage type
        /// differs from the input type.
        /// </summary>
        public static Double Instance = new Double();
        protected override complex Operation(double a, double b) => new complex(a, b);
    }

}
