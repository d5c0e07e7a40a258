using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">complex</typeparam>
    internal class Complex : BroadcastingLogicalBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        /// <summary>
        /// Single shared instance for complex equality tests; the base receives complex for every
        /// input and storage type argument.
        /// </summary>
        internal static Complex Instance = new Complex();
        protected override bool Operation(complex a, complex b) => a == b;
    }

}
