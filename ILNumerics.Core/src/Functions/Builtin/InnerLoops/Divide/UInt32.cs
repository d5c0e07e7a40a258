using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">uint</typeparam>
    public class UInt32 : BroadcastingBinaryBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        /// <summary>
        /// Shared instance for plain uint division; all broadcasting comes from the binary base
        /// class.
        /// </summary>
        public static UInt32 Instance = new UInt32();
        protected override uint Operation(uint a, uint b) => a / b;
    }

}
