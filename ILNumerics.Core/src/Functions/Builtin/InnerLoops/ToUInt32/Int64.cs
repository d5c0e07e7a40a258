/*
 * Narrows each long of a source storage to uint by keeping the low 32 bits when unchecked:
 * 4294967298 becomes 2, and -1 becomes 4294967295. The source is traversed with an index iterator
 * taken in the output's storage order. Values are written densely from the output's base offset.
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

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt32 {
	
	#region Int64
	
	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Int64 : 
        UnaryBaseOutOfPlace<long, 
            Array<long>, ILNumerics.InArray<long>, ILNumerics.OutArray<long>,
            ILNumerics.RetArray<long>, Storage<long>, uint,
            Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>,
            ILNumerics.RetArray<uint>, Storage<uint>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<long> A, Storage<uint> Out) {
            int x = 0;
            unsafe {
                // The constant 4 is the width of uint in bytes; a base offset of 6 therefore skips
                // 24 bytes.
                uint* pA_ = (uint*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * 4));
                long* pI_ = (long*)A.Handles[0].Pointer;
                // Visiting indices in Out's storage order matches them to the order in which
                // output slots are filled.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (uint)(*(pI_ + it.Current));
                        // The output position advances once per element read.
                        x++;
                    }
                }
            }
        }

        internal static Int64 Instance = new Int64();
	}
	
	#endregion

}
