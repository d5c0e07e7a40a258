using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">short</typeparam>
    internal class Int16 : BroadcastingLogicalBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        /// <summary>
        /// Single shared instance for short equality tests; the base broadcasts, this type compares.
        /// </summary>
        internal static Int16 Instance = new Int16();
        protected override bool Operation(short a, short b) => a == b;
    }

}
