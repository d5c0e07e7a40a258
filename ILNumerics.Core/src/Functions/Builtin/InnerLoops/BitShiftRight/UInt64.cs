using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitShiftRight {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">ulong</typeparam>
    public class UInt64 : BroadcastingBinaryBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {
        /// <summary>
        /// Shared instance for ulong right shift; the shift amount uses the same ulong element
        /// type.
        /// </summary>
        public static UInt64 Instance = new UInt64();
        protected override ulong Operation(ulong a, ulong b) => a >> (int)b;
    }

}
