/*
 * Narrows each uint of a source storage to ushort by keeping the low 16 bits when unchecked: 65537
 * becomes 1, and values up to 65535 are unchanged. An index iterator over the source, taken in the
 * output's storage order, drives the loop. Results are placed contiguously from the output's base
 * offset. The class adds only a shared static instance to its out-of-place base.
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
		
	#region UInt32
	
	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class UInt32 : 
        UnaryBaseOutOfPlace<uint, 
            Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>,
            ILNumerics.RetArray<uint>, Storage<uint>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<uint> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The element offset becomes bytes through the 2-byte size of short, which equals
                // ushort: offset 8 gives 16 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                uint* pI_ = (uint*)A.Handles[0].Pointer;
                // The iterator visits source elements in Out's storage order so that the dense
                // output follows that layout.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // Each source index yields one output slot; an empty iteration leaves the
                        // output untouched.
                        x++;
                    }
                }
            }
        }

        internal static UInt32 Instance = new UInt32();
	}
	
	#endregion


}
