/*
 * Computes the hyperbolic sine of each float element, evaluating it in double precision and
 * narrowing each result to float when it is stored.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.Single>; 
using OutA = ILNumerics.OutArray<System.Single>;
using TRet = ILNumerics.RetArray<System.Single>;
using ST = System.Single; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.HyperbolicSine {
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
                // Math.Sinh takes a double, so the float input widens implicitly; inputs whose
                // sinh exceeds float range, such as 100, become infinity after the cast.
                outPtr[iOut] = (float)System.Math.Sinh(aPtr[i]);
                iOut++;
            }
        }
    }
}
