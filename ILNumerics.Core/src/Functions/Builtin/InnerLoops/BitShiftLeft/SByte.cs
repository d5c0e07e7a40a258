using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitShiftLeft {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">sbyte</typeparam>
    public class SByte : BroadcastingBinaryBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        /// <summary>
        /// Shared instance for sbyte left shift; the shift amount uses the same sbyte element type.
        /// </summary>
        public static SByte Instance = new SByte();
        protected override sbyte Operation(sbyte a, sbyte b) => (sbyte)(a << (int)b);
    }

}
