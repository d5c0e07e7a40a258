using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitShiftLeft {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">int</typeparam>
    public class Int32 : BroadcastingBinaryBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        /// <summary>
        /// Shared instance for int left shift; the shift amount uses the same int element type.
        /// </summary>
        public static Int32 Instance = new Int32();
        protected override int Operation(int a, int b) => a << (int)b;
    }

}
