using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">long</typeparam>
    public class Int64Sat : BroadcastingBinaryBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
        /// <summary>
        /// Shared instance for saturating long division; it has the same base and type arguments as
        /// Divide.Int64.
        /// </summary>
        public static Int64Sat Instance = new Int64Sat();
        protected override long Operation(long a, long b) => KernelMath.DivideSat(a, b);
    }

}
