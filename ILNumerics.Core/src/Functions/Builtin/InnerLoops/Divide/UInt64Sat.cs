using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">ulong</typeparam>
    public class UInt64Sat : BroadcastingBinaryBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {
        /// <summary>
        /// Shared instance for saturating ulong division; it differs from Divide.UInt64 only by
        /// class identity.
        /// </summary>
        public static UInt64Sat Instance = new UInt64Sat();
        protected override ulong Operation(ulong a, ulong b) => KernelMath.DivideSat(a, b);
    }

}
