/*
 * Computes the complex hyperbolic sine of each single-precision complex element via fcomplex.Sinh,
 * writing the results into an output storage for an in-place unary base.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<ILNumerics.fcomplex>; 
using OutA = ILNumerics.OutArray<ILNumerics.fcomplex>;
using TRet = ILNumerics.RetArray<ILNumerics.fcomplex>;
using ST = ILNumerics.fcomplex; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.HyperbolicSine {
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class FComplex : UnaryBaseInPlace<ST, ILNumerics.Array<ST>, InA, OutA, TRet,  
    Storage<ST>> {
        public FComplex() { }
        internal static FComplex Instance = new FComplex();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<ST> A, Storage<ST> Out) {
            int iOut = 0;
            ILNumerics.fcomplex* outPtr = (ILNumerics.fcomplex*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ILNumerics.fcomplex* aPtr = (ILNumerics.fcomplex*)(void*)A.Handles[0].Pointer;
            // The iterator visits A's elements in Out's storage order, so reading A at each
            // yielded offset and writing Out at consecutive slots from its base offset keeps
            // results aligned element for element.
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                outPtr[iOut] = ILNumerics.fcomplex.Sinh(aPtr[i]);
                iOut++;
            }
        }
    }
}
