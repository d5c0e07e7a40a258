using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Divide {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">sbyte</typeparam>
    public class SByteSat : BroadcastingBinaryBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        /// <summary>
        /// Shared instance for saturating sbyte division; the class adds no state of its own.
        /// </summary>
        public static SByteSat Instance = new SByteSat();
        protected override sbyte Operation(sbyte a, sbyte b) => KernelMath.DivideSat(a, b);
    }

}
