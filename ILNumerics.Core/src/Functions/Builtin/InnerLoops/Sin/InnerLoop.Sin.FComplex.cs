/*
 * Computes the complex sine of each single-precision complex element via fcomplex.Sin, as the
 * strided kernel of an in-place unary base.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<ILNumerics.fcomplex>; 
using OutA = ILNumerics.OutArray<ILNumerics.fcomplex>;
using TRet = ILNumerics.RetArray<ILNumerics.fcomplex>;
using ST = ILNumerics.fcomplex; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sin { 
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
            // Iterating A in Out's storage order lets Out be written at consecutive slots from its
            // base offset; iOut counts the visited elements and is the only write index.
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                outPtr[iOut] = ILNumerics.fcomplex.Sin(aPtr[i]);
                iOut++;
            }
        }
    }
}
