using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Atan2 {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">float</typeparam>
    public class Single : BroadcastingBinaryBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        /// <summary>
        /// Shared instance for float two-argument arctangent; both inputs and the result are float.
        /// </summary>
        public static Single Instance = new Single();
        protected override float Operation(float a, float b) => System.MathF.Atan2(a, b);
    }

}
