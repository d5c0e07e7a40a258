using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitOr {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">byte</typeparam>
    public class Byte : BroadcastingBinaryBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {
        /// <summary>
        /// Shared instance for byte bitwise or; all broadcasting comes from the binary base class.
        /// </summary>
        public static Byte Instance = new Byte();
        protected override byte Operation(byte a, byte b) => (byte)(a | b);
    }

}
