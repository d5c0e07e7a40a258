/*
 * Fills an output storage with values drawn one after another from NextDouble of
 * MathInternal.RandomGenerator. The elements are written in order from the first element's
 * address.
 */
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.StorageLayerDeclarations;
using ILNumerics.Core.Functions.Allocations;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.randParallel {

    [System.Security.SecuritySafeCritical]
    class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A4Size, Storage<double> Out) {
            var rnd = MathInternal.RandomGenerator;
            // BaseOffset counts elements, so it is scaled by 8, the size of a double, to give a
            // byte offset; the N values are then written back to back.
            var pOut = (double*)((byte*)Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
            var N = Out.S.NumberOfElements;
            for (long i = 0; i < N; i++) {
                *pOut++ = rnd.NextDouble();
            }
        }

        internal static Double Instance = new Double();
    }
}
