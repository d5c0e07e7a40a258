using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">int</typeparam>
    public class Int32Sat : BroadcastingBinaryBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        /// <summary>
        /// Shared instance for saturating int division; it has the same generic base as the plain
        /// Int32 worker.
        /// </summary>
        public static Int32Sat Instance = new Int32Sat();
        protected override int Operation(int a, int b) => KernelMath.DivideSat(a, b);
    }

}
