/*
 * Applies fcomplex.Sign to each single-precision complex element, so input and output share one
 * element type under the in-place unary base.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<ILNumerics.fcomplex>; 
using OutA = ILNumerics.OutArray<ILNumerics.fcomplex>;
using TRet = ILNumerics.RetArray<ILNumerics.fcomplex>;
using ST = ILNumerics.fcomplex; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {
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
            // Out is written at consecutive slots from its base offset, while A is read at
            // whatever offsets the iterator yields, produced in Out's storage order so that
            // positions correspond.
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                outPtr[iOut] = ILNumerics.fcomplex.Sign(aPtr[i]);
                iOut++;
            }
        }
    }
}
