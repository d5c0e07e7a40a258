using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">ushort</typeparam>
    public class UInt16Sat : BroadcastingBinaryBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        /// <summary>
        /// Shared instance for saturating ushort division; the base type and arguments match the
        /// plain UInt16 divide worker.
        /// </summary>
        public static UInt16Sat Instance = new UInt16Sat();
        protected override ushort Operation(ushort a, ushort b) => KernelMath.DivideSat(a, b);
    }

}
