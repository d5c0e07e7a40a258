using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitShiftLeft {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">short</typeparam>
    public class Int16 : BroadcastingBinaryBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        /// <summary>
        /// Shared instance for short left shift; the shift amount uses the same short element type.
        /// </summary>
        public static Int16 Instance = new Int16();
        protected override short Operation(short a, short b) => (short)(a << (int)b);
    }

}
