using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">byte</typeparam>
    internal class Byte : BroadcastingLogicalBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {
        /// <summary>
        /// Single shared instance for byte equality tests; the class adds no state of its own to
        /// this object.
        /// </summary>
        internal static Byte Instance = new Byte();
        protected override bool Operation(byte a, byte b) => a == b;
    }

}
