using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">float</typeparam>
    internal class Single : BroadcastingLogicalBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        /// <summary>
        /// Single shared instance for float equality tests; the class adds no state, so one object
        /// serves all callers.
        /// </summary>
        internal static Single Instance = new Single();
        protected override bool Operation(float a, float b) => a == b;
    }

}
