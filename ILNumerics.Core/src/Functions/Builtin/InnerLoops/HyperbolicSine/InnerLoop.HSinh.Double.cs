/*
 * Computes the hyperbolic sine of each element of a double array into an output storage, as the
 * strided kernel of an in-place unary base.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.Double>; 
using OutA = ILNumerics.OutArray<System.Double>;
using TRet = ILNumerics.RetArray<System.Double>;
using ST = System.Double; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.HyperbolicSine { 
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Double : UnaryBaseInPlace<ST, ILNumerics.Array<ST>, InA, OutA, TRet,  
    Storage<ST>> {
        public Double() { }
        internal static Double Instance = new Double();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<ST> A, Storage<ST> Out) {
            int iOut = 0;
            // Out is filled densely from its base offset onward, one slot per visited element,
            // while A is read at the offsets the iterator yields in Out's storage order.
            double* outPtr = (double*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* aPtr = (double*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                outPtr[iOut] = System.Math.Sinh(aPtr[i]);
                iOut++;
            }
        }
    }
}
