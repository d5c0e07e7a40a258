/*
 * Maps each byte element to its sign as an Int32, writing into a separate int storage through an
 * out-of-place unary base whose input and output element types differ.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.Byte>; 
using OutA = ILNumerics.OutArray<System.Byte>;
using TRet = ILNumerics.RetArray<System.Byte>;
using ST = System.Int32; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum { 
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Byte : UnaryBaseOutOfPlace<byte, ILNumerics.Array<byte>, InA, OutA, TRet,  
    Storage<byte>, ST, ILNumerics.Array<ST>, ILNumerics.InArray<ST>, ILNumerics.OutArray<ST>, ILNumerics.RetArray<ST>,  
    Storage<ST>> {
        public Byte() { }
        internal static Byte Instance = new Byte();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<byte> A, Storage<ST> Out) {
            int iOut = 0;
            ST* outPtr = (ST*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            global::System.Byte* aPtr = (global::System.Byte*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                // The cast to short selects the Math.Sign(short) overload; because bytes are
                // unsigned, the result is 0 for zero and 1 otherwise, e.g. 0 gives 0 and 200 gives
                // 1.
                outPtr[iOut] = System.Math.Sign((short)aPtr[i]);
                iOut++;
            }
        }
    }
}
