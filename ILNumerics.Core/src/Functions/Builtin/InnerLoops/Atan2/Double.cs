using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Atan2 {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">double</typeparam>
    public class Double : BroadcastingBinaryBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
        /// <summary>
        /// Shared instance for double two-argument arctangent; both inputs and the result are
        /// double.
        /// </summary>
        public static Double Instance = new Double();
        protected override double Operation(double a, double b) => System.Math.Atan2(a, b);
    }

}
