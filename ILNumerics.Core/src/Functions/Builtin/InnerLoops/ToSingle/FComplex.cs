/*
 * Converts each fcomplex element of a source storage to float using fcomplex's explicit float
 * conversion. Indices come from an iterator over the source's storage, taken in the output's
 * storage order. Converted values are stored contiguously from the output's base offset, one per
 * yielded index. The class adds only a shared static instance to its out-of-place base.
 */
using global::System.Runtime.CompilerServices;
using global::System.Security.Permissions;
using ILNumerics;
using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Functions;
using ILNumerics.Core.Functions.BuiltInKernels;
using ILNumerics.Core.Functions.Builtin.InnerLoops;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Exceptions;
using ILNumerics.Logging;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
	#region fcomplex

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class FComplex : 
        UnaryBaseOutOfPlace<fcomplex, 
            Array<fcomplex>, ILNumerics.InArray<fcomplex>, ILNumerics.OutArray<fcomplex>,
            ILNumerics.RetArray<fcomplex>, Storage<fcomplex>, float,
            Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>,
            ILNumerics.RetArray<float>, Storage<float>>
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<float> Out) {
            int x = 0;
            unsafe {
                // The element offset is scaled to bytes with sizeof(float): a base offset of 2
                // moves the start 8 bytes into the output buffer.
                float* pA_ = (float*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(float)));
                // The source pointer starts at the handle itself; the iterator's values are used
                // as element indices from there.
                fcomplex* pI_ = (fcomplex*)A.Handles[0].Pointer;
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (float)(*(pI_ + it.Current));
                        // One output slot is filled per index, so the number of writes equals the
                        // number of indices the iterator yields.
                        x++;
                    }
                }
            }
        }

        internal static FComplex Instance = new FComplex();
	}
	#endregion

}
