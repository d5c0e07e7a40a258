/*
 * Converts each short of a source storage to uint. Non-negative values are kept, and negatives
 * wrap when unchecked: -1 becomes 4294967295. An index iterator over the source, taken in the
 * output's storage order, supplies the read positions. The converted values are written
 * contiguously from the output's base offset. The class adds only a shared static instance to its
 * out-of-place base.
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
	#region Int16

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Int16 : 
        UnaryBaseOutOfPlace<short, 
            ILNumerics.Array<short>, ILNumerics.InArray<short>, ILNumerics.OutArray<short>,
            ILNumerics.RetArray<short>, Storage<short>, uint,
            ILNumerics.Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>,
            ILNumerics.RetArray<uint>, Storage<uint>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<short> A, Storage<uint> Out) {
            int x = 0;
            unsafe {
                // The base offset is in elements; multiplying by 4, the size of uint, gives the
                // byte offset, so offset 2 becomes 8 bytes.
                uint* pA_ = (uint*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * 4));
                short* pI_ = (short*)A.Handles[0].Pointer;
                // The iterator's indices are added to the unoffset source pointer, in Out's
                // storage order.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (uint)(*(pI_ + it.Current));
                        // The write cursor counts converted elements; it also equals the number of
                        // indices consumed so far.
                        x++;
                    }
                }
            }
        }

        internal static Int16 Instance = new Int16();
	}

	#endregion

}
