/*
 * Computes the sine of each float element by evaluating Math.Sin in double precision and narrowing
 * the result back to float.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.Single>; 
using OutA = ILNumerics.OutArray<System.Single>;
using TRet = ILNumerics.RetArray<System.Single>;
using ST = System.Single; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sin {
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Single : UnaryBaseInPlace<ST, ILNumerics.Array<ST>, InA, OutA, TRet,  
    Storage<ST>> {
        public Single() { }
        internal static Single Instance = new Single();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<ST> A, Storage<ST> Out) {
            int iOut = 0;
            float* outPtr = (float*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* aPtr = (float*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                // The float input widens to double for Math.Sin, then the explicit cast rounds the
                // result to float; Out is written densely from its base offset in Out's storage
                // order.
                outPtr[iOut] = (float)System.Math.Sin(aPtr[i]);
                iOut++;
            }
        }
    }
}
