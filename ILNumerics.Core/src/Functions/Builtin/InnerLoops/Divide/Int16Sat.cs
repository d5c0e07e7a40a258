using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">short</typeparam>
    public class Int16Sat : BroadcastingBinaryBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        /// <summary>
        /// Shared instance for saturating short division; only the class identity separates it from
        /// the plain Int16 worker.
        /// </summary>
        public static Int16Sat Instance = new Int16Sat();
        protected override short Operation(short a, short b) => KernelMath.DivideSat(a, b);
    }

}
