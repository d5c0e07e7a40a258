/*
 * Narrows each long of a source storage to ushort, keeping the low 16 bits when unchecked: 65538
 * becomes 2, and -1 becomes 65535. The source is traversed by an index iterator taken in the
 * output's storage order. The converted values are packed from the output's base offset onward.
 * The class adds only a shared static instance to its out-of-place base.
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
	
	#region Int64
	
	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Int64 : 
        UnaryBaseOutOfPlace<long, 
            Array<long>, ILNumerics.InArray<long>, ILNumerics.OutArray<long>,
            ILNumerics.RetArray<long>, Storage<long>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<long> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // A 2-byte element size is used for the offset: a base offset of 7 moves the start
                // 14 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                long* pI_ = (long*)A.Handles[0].Pointer;
                // Enumeration follows Out's storage order, so the packed output lines up with that
                // layout.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // Exactly one output element is written per source index; the output needs
                        // at least that many slots.
                        x++;
                    }
                }
            }
        }

        internal static Int64 Instance = new Int64();
	}
	#endregion

}
