using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">fcomplex</typeparam>
    internal class FComplex : BroadcastingLogicalBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        /// <summary>
        /// Single shared instance for fcomplex equality tests; the base receives fcomplex for every
        /// input and storage type argument.
        /// </summary>
        internal static FComplex Instance = new FComplex();
        protected override bool Operation(fcomplex a, fcomplex b) => a == b;
    }

}
