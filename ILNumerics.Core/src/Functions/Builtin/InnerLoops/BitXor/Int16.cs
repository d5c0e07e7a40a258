using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitXor {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">short</typeparam>
    public class Int16 : BroadcastingBinaryBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        /// <summary>
        /// Shared instance for short bitwise xor; all broadcasting comes from the binary base
        /// class.
        /// </summary>
        public static Int16 Instance = new Int16();
        protected override short Operation(short a, short b) => (short)(a ^ b);
    }

}
