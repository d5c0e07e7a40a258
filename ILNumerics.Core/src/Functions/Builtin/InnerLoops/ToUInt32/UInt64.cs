/*
 * Narrows each ulong of a source storage to uint, keeping the low 32 bits when unchecked:
 * 4294967296 becomes 0, and 4294967301 becomes 5. The source is walked through an index iterator
 * taken in the output's storage order. Converted values are stored back to back from the output's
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

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt32 {
	

	#region UInt64

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class UInt64 : 
        UnaryBaseOutOfPlace<ulong, 
            Array<ulong>, ILNumerics.InArray<ulong>, ILNumerics.OutArray<ulong>,
            ILNumerics.RetArray<ulong>, Storage<ulong>, uint,
            Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>,
            ILNumerics.RetArray<uint>, Storage<uint>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<ulong> A, Storage<uint> Out) {
            int x = 0;
            unsafe {
                // Scaling by 4, the byte size of uint, turns a base offset of 1 into 4 bytes.
                uint* pA_ = (uint*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * 4));
                ulong* pI_ = (ulong*)A.Handles[0].Pointer;
                // Indices from the iterator address A's elements directly and arrive in Out's
                // storage order.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (uint)(*(pI_ + it.Current));
                        // The write cursor moves once per index; the output needs at least as many
                        // slots as the iterator yields.
                        x++;
                    }
                }
            }
        }

        internal static UInt64 Instance = new UInt64();
	}
	
	#endregion

}
