/*
 * Converts each complex element of a source storage to float through the explicit float conversion
 * that complex defines. The source is read through an index iterator ordered by the output's
 * storage order, and the results are written densely from the output's base offset. The output
 * must therefore hold at least as many floats as the iterator yields indices.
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
	#region complex

	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class Complex : 
        UnaryBaseOutOfPlace<complex, 
            Array<complex>, ILNumerics.InArray<complex>, ILNumerics.OutArray<complex>,
            ILNumerics.RetArray<complex>, Storage<complex>, float,
            Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>,
            ILNumerics.RetArray<float>, Storage<float>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<complex> A, Storage<float> Out) {
            int x = 0;
            unsafe {
                // The base offset is in elements; multiplying by sizeof(float), which is 4, turns
                // an offset of 5 into 20 bytes.
                float* pA_ = (float*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(float)));
                complex* pI_ = (complex*)A.Handles[0].Pointer;
                // Asking for Out's storage order makes the visiting sequence match the order in
                // which output slots are filled. The using block disposes the enumerator even if a
                // read throws.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (float)(*(pI_ + it.Current));
                        // The cursor starts at 0 and rises by one per yielded index.
                        x++;
                    }
                }
            }
        }

        internal static Complex Instance = new Complex();
	}
	#endregion

}
