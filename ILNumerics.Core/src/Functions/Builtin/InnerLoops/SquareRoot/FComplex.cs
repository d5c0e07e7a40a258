/*
 * Computes the square root of each fcomplex element of A with fcomplex.Sqrt and writes the results
 * one after another into Out, reading A in the order its iterator yields for Out's storage order.
 */
using ILNumerics.Core.Functions.InnerLoops;
using ILNumerics.Core.Functions.Builtin.InnerLoops;
using ILNumerics.Core.StorageLayer;
using ILNumerics;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.SquareRoot {

    [SecuritySafeCritical]
    sealed class FComplex : UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal FComplex Instance = new FComplex();

        [SecuritySafeCritical]
        public unsafe override void Strided64 (Storage<fcomplex> A, Storage<fcomplex> Out) {
            int count = 0;
            // Only Out's pointer gets a base offset; dA starts at A's handle pointer, so the
            // indices from A's iterator must already be positions relative to that pointer.
            fcomplex* dOut = (fcomplex *)Out.Handles[0].Pointer + Out.S.BaseOffset;
            fcomplex* dA = (fcomplex *)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = fcomplex.Sqrt(dA [i]);
				count++;
			}
		}
    }
}
