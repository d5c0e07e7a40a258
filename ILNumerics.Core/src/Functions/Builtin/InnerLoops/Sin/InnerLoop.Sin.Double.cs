/*
 * Computes the sine of each double element of A into Out, serving as the strided kernel of an
 * in-place unary base.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.Double>; 
using OutA = ILNumerics.OutArray<System.Double>;
using TRet = ILNumerics.RetArray<System.Double>;
using ST = System.Double; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sin { 
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Double : UnaryBaseInPlace<ST, ILNumerics.Array<ST>, InA, OutA, TRet,  
    Storage<ST>> {
        public Double() { }
        internal static Double Instance = new Double();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<ST> A, Storage<ST> Out) {
            int iOut = 0;
            // Only Out's pointer is shifted by its base offset; A is indexed directly by the
            // offsets its iterator yields, visited in Out's storage order so the dense writes line
            // up.
            double* outPtr = (double*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* aPtr = (double*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                outPtr[iOut] = System.Math.Sin(aPtr[i]);
                iOut++;
            }
        }
    }
}
