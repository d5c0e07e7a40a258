using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">ushort</typeparam>
    internal class UInt16 : BroadcastingLogicalBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        /// <summary>
        /// Single shared instance for ushort equality tests; the class adds no fields, so reuse
        /// across calls is fine.
        /// </summary>
        internal static UInt16 Instance = new UInt16();
        protected override bool Operation(ushort a, ushort b) => a == b;
    }

}
