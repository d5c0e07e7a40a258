/*
 * Copies each byte of a source storage into a float output, which never loses precision. Source
 * elements are visited by an index iterator taken in the output's storage order, and the floats
 * are packed one after another from the output's base offset. The class overrides Strided64 of its
 * out-of-place base and adds only a shared static instance.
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

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
	#region byte

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Byte : 
        UnaryBaseOutOfPlace<byte, 
            Array<byte>, ILNumerics.InArray<byte>, ILNumerics.OutArray<byte>,
            ILNumerics.RetArray<byte>, Storage<byte>, float,
            Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>,
            ILNumerics.RetArray<float>, Storage<float>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<byte> A, Storage<float> Out) {
            int x = 0;
            unsafe {
                // BaseOffset counts elements, so it is scaled by the 4-byte float size: an offset
                // of 3 starts writing 12 bytes past the handle pointer.
                float* pA_ = (float*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(float)));
                // No base offset is added here; each index from the iterator is applied directly
                // to this pointer as an element index.
                byte* pI_ = (byte*)A.Handles[0].Pointer;
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = *(pI_ + it.Current);
                        // x is the write cursor, so the i-th visited source element lands in
                        // output slot i.
                        x++;
                    }
                }
            }
        }

        internal static Byte Instance = new Byte();
	}
	#endregion

}
