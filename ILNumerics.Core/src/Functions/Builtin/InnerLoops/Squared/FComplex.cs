/*
 * Squares each element of fcomplex and complex storages through PrivateHelper.squared, using the
 * same out-of-place pattern as the integer versions. A is read in the order its iterator gives for
 * Out's storage order, and the results are written densely into Out from its base offset.
 */
using ILNumerics.Core.Functions.InnerLoops;
using ILNumerics.Core.Functions.Builtin.InnerLoops;
using ILNumerics.Core.StorageLayer;
using ILNumerics;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Squared {
    using ILNumerics;

    [SecuritySafeCritical]
    sealed class FComplex : UnaryBaseOutOfPlace <fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal FComplex Instance = new FComplex ();

		/// <summary>
		/// The output position count advances by one per visited element, so Out receives the
		/// squares in visiting order wherever A's elements sit, for example source indices 0, 2, 4
		/// fill Out positions BaseOffset through BaseOffset + 2.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<fcomplex> A, Storage<fcomplex> Out) {
			int count = 0;
			fcomplex* dOut = (fcomplex *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			fcomplex* dA = (fcomplex *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
    }
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class Complex : UnaryBaseOutOfPlace <complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal Complex Instance = new Complex ();

		/// <summary>
		/// Uses the same loop for complex elements. An empty iteration writes nothing to Out, and
		/// source indices must already include A's offset because dA carries none.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<complex> A, Storage<complex> Out) {
			int count = 0;
			complex* dOut = (complex *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			complex* dA = (complex *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
}
