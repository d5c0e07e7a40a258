using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">uint</typeparam>
    public class UInt32Sat : BroadcastingBinaryBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        /// <summary>
        /// Shared instance for saturating uint division; only the class identity separates it from
        /// Divide.UInt32.
        /// </summary>
        public static UInt32Sat Instance = new UInt32Sat();
        protected override uint Operation(uint a, uint b) => KernelMath.DivideSat(a, b);
    }

}
