using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitXor {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">ushort</typeparam>
    public class UInt16 : BroadcastingBinaryBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        /// <summary>
        /// Shared instance for ushort bitwise xor; all broadcasting comes from the binary base
        /// class.
        /// </summary>
        public static UInt16 Instance = new UInt16();
        protected override ushort Operation(ushort a, ushort b) => (ushort)(a ^ b);
    }

}
