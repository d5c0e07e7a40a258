using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">byte</typeparam>
    public class ByteSat : BroadcastingBinaryBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {
        /// <summary>
        /// Shared instance for saturating byte division; the class adds no state of its own.
        /// </summary>
        public static ByteSat Instance = new ByteSat();
        protected override byte Operation(byte a, byte b) => KernelMath.DivideSat(a, b);
    }

}
