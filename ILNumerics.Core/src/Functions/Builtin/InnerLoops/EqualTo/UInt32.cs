using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">uint</typeparam>
    internal class UInt32 : BroadcastingLogicalBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        /// <summary>
        /// Single shared instance for uint equality tests; the class adds no state, so one object
        /// serves all callers.
        /// </summary>
        internal static UInt32 Instance = new UInt32();
        protected override bool Operation(uint a, uint b) => a == b;
    }

}
