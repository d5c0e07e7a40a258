/*
 * Computes the sign of each ushort element into an Int32 storage through an out-of-place unary
 * base, walking A in Out's storage order.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.UInt16>; 
using OutA = ILNumerics.OutArray<System.UInt16>;
using TRet = ILNumerics.RetArray<System.UInt16>;
using ST = System.Int32; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum { 
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class UInt16 : UnaryBaseOutOfPlace<ushort, ILNumerics.Array<ushort>, InA, OutA, TRet,  
    Storage<ushort>, ST, ILNumerics.Array<ST>, ILNumerics.InArray<ST>, ILNumerics.OutArray<ST>, ILNumerics.RetArray<ST>,  
    Storage<ST>> {
        public UInt16() { }
        internal static UInt16 Instance = new UInt16();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<ushort> A, Storage<ST> Out) {
            int iOut = 0;
            ST* outPtr = (ST*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            global::System.UInt16* aPtr = (global::System.UInt16*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                // A ushort widens to int here, which picks Math.Sign(int); since the input cannot
                // be negative, every result is 0 or 1, e.g. 0 gives 0 and 65535 gives 1.
                outPtr[iOut] = System.Math.Sign(aPtr[i]);
                iOut++;
            }
        }
    }
}
