/*
 * Narrows each int of a source storage to ushort by keeping its low 16 bits: 70000 becomes 4464,
 * and -1 becomes 65535, when no checked context applies. Elements are read through an index
 * iterator taken in the output's storage order. They are written densely from the output's base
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
	#region Int32

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Int32 : 
        UnaryBaseOutOfPlace<int, 
            Array<int>, ILNumerics.InArray<int>, ILNumerics.OutArray<int>,
            ILNumerics.RetArray<int>, Storage<int>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<int> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The element offset is converted to bytes with the 2-byte width of short, which
                // equals ushort; offset 6 gives 12 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                int* pI_ = (int*)A.Handles[0].Pointer;
                // The iterator's element indices are applied to the source's raw handle pointer,
                // in Out's storage order.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // The slot index rises once per read, so source order maps one to one onto
                        // output slots.
                        x++;
                    }
                }
            }
        }

        internal static Int32 Instance = new Int32();
	}
	#endregion

}
