using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">long</typeparam>
    internal class Int64 : BroadcastingLogicalBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
        /// <summary>
        /// Single shared instance for long element-wise equality; all broadcasting logic comes from
        /// the logical base class.
        /// </summary>
        internal static Int64 Instance = new Int64();
        protected override bool Operation(long a, long b) => a == b;
    }

}
