using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">float</typeparam>
    public class Single : BroadcastingBinaryBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        /// <summary>
        /// Shared instance for float division; all broadcasting comes from the binary base class.
        /// </summary>
        public static Single Instance = new Single();
        protected override float Operation(float a, float b) => a / b;
    }

}
