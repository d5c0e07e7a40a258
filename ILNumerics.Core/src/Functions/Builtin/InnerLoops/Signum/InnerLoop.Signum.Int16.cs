/*
 * Computes the sign of each short element into an Int32 output storage, using an out-of-place
 * unary base because the result type differs from the input type.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.Int16>; 
using OutA = ILNumerics.OutArray<System.Int16>;
using TRet = ILNumerics.RetArray<System.Int16>;
using ST = System.Int32; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum { 
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Int16 : UnaryBaseOutOfPlace<short, ILNumerics.Array<short>, InA, OutA, TRet,  
    Storage<short>, ST, ILNumerics.Array<ST>, ILNumerics.InArray<ST>, ILNumerics.OutArray<ST>, ILNumerics.RetArray<ST>,  
    Storage<ST>> {
        public Int16() { }
        internal static Int16 Instance = new Int16();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<short> A, Storage<ST> Out) {
            int iOut = 0;
            ST* outPtr = (ST*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            global::System.Int16* aPtr = (global::System.Int16*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                // Math.Sign(short) returns an int of -1 for negative, 0 for zero and 1 for
                // positive input, e.g. -32768 gives -1, and the value is stored directly as Int32.
                outPtr[iOut] = System.Math.Sign(aPtr[i]);
                iOut++;
            }
        }
    }
}
