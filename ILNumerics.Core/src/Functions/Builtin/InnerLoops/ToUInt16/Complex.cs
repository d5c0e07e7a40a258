/*
 * Converts each complex element of a source storage to ushort through the explicit ushort
 * conversion defined by complex. An iterator over the source, taken in the output's storage order,
 * supplies element indices. Each converted value goes into the next output slot after the output's
 * base offset. The class adds only a shared static instance to its out-of-place base.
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
	#region complex

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Complex : 
        UnaryBaseOutOfPlace<complex, 
            Array<complex>, ILNumerics.InArray<complex>, ILNumerics.OutArray<complex>,
            ILNumerics.RetArray<complex>, Storage<complex>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<complex> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The base offset is counted in elements; the 2-byte scale (sizeof(short) equals
                // sizeof(ushort)) turns offset 3 into 6 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                // The iterator's indices are added directly to this unoffset source pointer.
                complex* pI_ = (complex*)A.Handles[0].Pointer;
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // The write position advances once per source element, giving a dense
                        // output in iteration order.
                        x++;
                    }
                }
            }
        }

        internal static Complex Instance = new Complex();
	}
	#endregion

}
