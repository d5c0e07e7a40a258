using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitShiftLeft {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">uint</typeparam>
    public class UInt32 : BroadcastingBinaryBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        /// <summary>
        /// Shared instance for uint left shift; the shift amount uses the same uint element type.
        /// </summary>
        public static UInt32 Instance = new UInt32();
        protected override uint Operation(uint a, uint b) => a << (int)b;
    }

}
