using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.CComplex {
    /// <summary> 
    /// Class implements default broadcasting for Mixing functions.
    /// </summary>
    /// <typeparam name="Tx">float</typeparam>
    /// <typeparam name="Ty">fcomplex</typeparam>
    public class Single : BroadcastingOtherTypeBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        /// <summary>
        /// Shared instance that converts float input to fcomplex output, so the output storage type
        /// differs from the input type.
        /// </summary>
        public static Single Instance = new Single();
        protected override fcomplex Operation(float a, float b) => new fcomplex(a, b);
    }

}
