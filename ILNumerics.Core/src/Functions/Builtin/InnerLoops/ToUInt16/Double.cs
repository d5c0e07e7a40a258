/*
 * Narrows each double of a source storage to ushort with a C# cast, which truncates toward zero,
 * so 3.9 becomes 3. Values are read through an index iterator taken in the output's storage order.
 * They are written contiguously from the output's base offset. Outside a checked context, NaN and
 * values outside 0 to 65535 give an unspecified result rather than an exception.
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
	
	#region double

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Double : 
        UnaryBaseOutOfPlace<double, 
            Array<double>, ILNumerics.InArray<double>, ILNumerics.OutArray<double>,
            ILNumerics.RetArray<double>, Storage<double>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<double> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The element offset times 2 bytes (sizeof(short), the same width as ushort)
                // locates the first output slot: offset 10 gives 20 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                double* pI_ = (double*)A.Handles[0].Pointer;
                // Indices are visited in Out's storage order, which is the same order the dense
                // output is filled.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // Each index produces exactly one write at slot x.
                        x++;
                    }
                }
            }
        }

        internal static Double Instance = new Double();
	}
	#endregion

}
