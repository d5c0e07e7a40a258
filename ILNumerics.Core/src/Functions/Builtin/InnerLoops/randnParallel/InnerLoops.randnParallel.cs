/*
 * Fills an output storage with values drawn one after another from NextDouble of
 * MathInternal.NRandomGenerator. The elements are written in order from the first element's
 * address.
 */
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.StorageLayerDeclarations;
using ILNumerics.Core.Functions.Allocations;
using ILNumerics.Core.Misc;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.randnParallel {

    [System.Security.SecuritySafeCritical]
    class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A4Size, Storage<double> Out) {
            var rnd = MathInternal.NRandomGenerator;
            // BaseOffset counts elements and is scaled by 8, the size of a double, to give a byte
            // offset. The N values then go into consecutive memory, one contiguous block.
            var pOut = (double*)((byte*)Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
            var N = Out.S.NumberOfElements;
            for (long i = 0; i < N; i++) {
                *pOut++ = rnd.NextDouble();
            }
        }

        internal static Double Instance = new Double();
    }
}
