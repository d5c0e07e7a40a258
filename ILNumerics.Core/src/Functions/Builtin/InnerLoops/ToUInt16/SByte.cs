/*
 * Converts each sbyte of a source storage to ushort. Negative values wrap around when unchecked:
 * -2 becomes 65534, while 0 to 127 keep their values. Indices come from an iterator over the
 * source, taken in the output's storage order. Results are written contiguously from the output's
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
	#region sbyte

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class SByte : 
        UnaryBaseOutOfPlace<sbyte, 
            Array<sbyte>, ILNumerics.InArray<sbyte>, ILNumerics.OutArray<sbyte>,
            ILNumerics.RetArray<sbyte>, Storage<sbyte>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<sbyte> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The output base offset is in elements and is scaled by 2 bytes (sizeof(short)
                // equals sizeof(ushort)): offset 4 gives 8 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                sbyte* pI_ = (sbyte*)A.Handles[0].Pointer;
                // Each yielded value is an element index into A's buffer, visited in Out's storage
                // order.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // The dense write cursor is separate from the source index, which may jump
                        // by strides.
                        x++;
                    }
                }
            }
        }

        internal static SByte Instance = new SByte();
	}
	#endregion

}
