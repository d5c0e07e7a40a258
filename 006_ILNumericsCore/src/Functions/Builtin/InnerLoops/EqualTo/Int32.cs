using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">int</typeparam>
    internal class Int32 : BroadcastingLogicalBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        /// <summary>
        /// Single shared instance for int equality tests; the behaviour is inherited entirely from
        /// the broadcasting logical base.
        /// </summary>
        internal static Int32 Instance = new Int32();
    }

}
