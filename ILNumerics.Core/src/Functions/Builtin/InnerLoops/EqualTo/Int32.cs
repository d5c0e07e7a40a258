using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">int</typeparam>
    internal class Int32 : BroadcastingLogicalBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        /// <summary>
        /// Single shared instance for int equality tests; the base broadcasts, this type compares.
        /// </summary>
        internal static Int32 Instance = new Int32();
        protected override bool Operation(int a, int b) => a == b;
    }

}
