/*
 * Widens each byte of a source storage to ushort, which always preserves the value; for example,
 * 200 stays 200. The source is walked through an index iterator taken in the output's storage
 * order. Results are packed densely starting at the output's base offset. No explicit cast is
 * needed because byte converts implicitly to ushort.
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

	#region byte

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Byte : 
        UnaryBaseOutOfPlace<byte, 
            Array<byte>, ILNumerics.InArray<byte>, ILNumerics.OutArray<byte>,
            ILNumerics.RetArray<byte>, Storage<byte>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<byte> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // sizeof(short) is used for scaling; it equals the 2-byte size of ushort, so a
                // base offset of 4 moves the start 8 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                byte* pI_ = (byte*)A.Handles[0].Pointer;
                // The iterator yields element indices into A's buffer in Out's storage order. The
                // using block releases the enumerator when the loop ends or throws.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (*(pI_ + it.Current));
                        // The output is written without gaps; only the source side is strided.
                        x++;
                    }
                }
            }
        }

        internal static Byte Instance = new Byte();
	}

	#endregion
}
