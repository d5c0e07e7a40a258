using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitShiftLeft {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">long</typeparam>
    public class Int64 : BroadcastingBinaryBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
        /// <summary>
        /// Shared instance for long left shift; the shift amount uses the same long element type.
        /// </summary>
        public static Int64 Instance = new Int64();
        protected override long Operation(long a, long b) => a << (int)b;
    }

}
