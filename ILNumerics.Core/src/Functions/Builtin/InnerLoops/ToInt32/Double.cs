/*
 * Converts a double array into int elements. It reads the source in the output's storage order and
 * writes the results consecutively from the output's base offset. The cast truncates toward zero,
 * so 2.9 becomes 2 and -2.9 becomes -2.
 */
using ILNumerics.Core.StorageLayer;
using System;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt32 {
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>,  OutArray<double>, RetArray<double>,   Storage<double> , 
                                                     int, Array<int>,    InArray<int>,    OutArray<int>,   RetArray<int>,    Storage<int>>
    {
        internal static Double Instance = new Double();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<int> Out) {
            int idxout = 0;
            int* pout = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* pA = (double*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (int)pA[in1];
            }
        }
    }
}
