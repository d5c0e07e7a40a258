using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitXor {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">ulong</typeparam>
    public class UInt64 : BroadcastingBinaryBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {
        /// <summary>
        /// Shared instance for ulong bitwise xor; all broadcasting comes from the binary base
        /// class.
        /// </summary>
        public static UInt64 Instance = new UInt64();
        protected override ulong Operation(ulong a, ulong b) => a ^ b;
    }

}
