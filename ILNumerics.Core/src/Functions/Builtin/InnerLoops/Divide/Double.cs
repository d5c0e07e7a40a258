using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">double</typeparam>
    public class Double : BroadcastingBinaryBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
        /// <summary>
        /// Shared instance for double division; all broadcasting comes from the binary base class.
        /// </summary>
        public static Double Instance = new Double();
        protected override double Operation(double a, double b) => a / b;
    }

}
