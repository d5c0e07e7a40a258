/*
 * Converts each float of a source storage to uint by truncating toward zero: 1.5f becomes 1.
 * Outside a checked context, NaN, negatives and values too large for uint produce unspecified
 * results. Indices come from an iterator over the source, taken in the output's storage order.
 * Results are written contiguously from the output's base offset.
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
	
	#region float
	
	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Single : 
        UnaryBaseOutOfPlace<float, 
            Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>,
            ILNumerics.RetArray<float>, Storage<float>, uint,
            Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>,
            ILNumerics.RetArray<uint>, Storage<uint>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<float> A, Storage<uint> Out) {
            int x = 0;
            unsafe {
                // Byte offset equals the element offset times 4, the size of uint: offset 10 gives
                // 40 bytes.
                uint* pA_ = (uint*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * 4));
                float* pI_ = (float*)A.Handles[0].Pointer;
                // The enumerator yields element indices into A in Out's storage order; the using
                // block disposes it when the loop ends or throws.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (uint)(*(pI_ + it.Current));
                        // The output is filled without gaps, one value per visited index.
                        x++;
                    }
                }
            }
        }

        internal static Single Instance = new Single();
	}
	
	#endregion

}
