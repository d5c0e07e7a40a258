using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">sbyte</typeparam>
    internal class SByte : BroadcastingLogicalBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        /// <summary>
        /// Single shared instance for sbyte equality tests; the broadcasting logic lives in the
        /// generic logical base class.
        /// </summary>
        internal static SByte Instance = new SByte();
        protected override bool Operation(sbyte a, sbyte b) => a == b;
    }

}
