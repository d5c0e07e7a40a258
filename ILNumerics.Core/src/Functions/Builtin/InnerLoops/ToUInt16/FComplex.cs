/*
 * Converts each fcomplex element of a source storage to ushort through the explicit conversion
 * fcomplex provides. An iterator over the source storage, taken in the output's storage order,
 * yields element indices. The results are stored back to back from the output's base offset, one
 * per index. The class adds only a shared static instance to its out-of-place base.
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

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt16 {
	#region fcomplex

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class FComplex : 
        UnaryBaseOutOfPlace<fcomplex, 
            Array<fcomplex>, ILNumerics.InArray<fcomplex>, ILNumerics.OutArray<fcomplex>,
            ILNumerics.RetArray<fcomplex>, Storage<fcomplex>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // Scaling by sizeof(short) works because ushort has the same 2-byte width; a base
                // offset of 1 skips 2 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                // No base offset is applied to the source; the iterator's values index elements
                // from the handle pointer.
                fcomplex* pI_ = (fcomplex*)A.Handles[0].Pointer;
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    // The loop ends when the iterator is exhausted, so an empty source writes
                    // nothing.
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // The output is filled contiguously, independent of any stride in the
                        // source.
                        x++;
                    }
                }
            }
        }

        internal static FComplex Instance = new FComplex();
	}
	#endregion
}
