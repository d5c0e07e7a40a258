/*
 * Narrows each double of a source storage to uint by truncating toward zero: 7.99 becomes 7.
 * Outside a checked context, NaN, negative values and values above the uint range give unspecified
 * results. The source is read through an index iterator taken in the output's storage order.
 * Results are packed from the output's base offset.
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
	
	#region double
	
	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Double : 
        UnaryBaseOutOfPlace<double, 
            Array<double>, ILNumerics.InArray<double>, ILNumerics.OutArray<double>,
            ILNumerics.RetArray<double>, Storage<double>, uint,
            Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>,
            ILNumerics.RetArray<uint>, Storage<uint>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<double> A, Storage<uint> Out) {
            int x = 0;
            unsafe {
                // The literal 4 is the byte size of uint; it turns a base offset of 3 into 12
                // bytes.
                uint* pA_ = (uint*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * 4));
                double* pI_ = (double*)A.Handles[0].Pointer;
                // The iterator yields source element indices in Out's storage order, and the
                // output is filled in that same sequence.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (uint)(*(pI_ + it.Current));
                        // One write per index keeps the output dense regardless of the source's
                        // strides.
                        x++;
                    }
                }
            }
        }

        internal static Double Instance = new Double();
	}
	
	#endregion

}
