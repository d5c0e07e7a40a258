/*
 * Narrows each float of a source storage to ushort by truncating toward zero: 2.5f becomes 2.
 * Outside a checked context, NaN and values outside the ushort range produce unspecified results.
 * Source elements are visited through an index iterator taken in the output's storage order.
 * Results are stored densely from the output's base offset.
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
	#region float

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Single : 
        UnaryBaseOutOfPlace<float, 
            Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>,
            ILNumerics.RetArray<float>, Storage<float>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<float> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The base offset is multiplied by the 2-byte width shared by short and ushort:
                // offset 5 gives 10 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                // The source pointer is the raw handle; the iterator's indices are added to it
                // unchanged.
                float* pI_ = (float*)A.Handles[0].Pointer;
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // Incrementing once per element keeps the output gap-free and aligned with
                        // the iteration order.
                        x++;
                    }
                }
            }
        }

        internal static Single Instance = new Single();
	}
	#endregion

}
