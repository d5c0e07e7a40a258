/*
 * Computes the sign of each sbyte element into an Int32 storage; the out-of-place base lets the
 * sbyte input storage and the int output storage differ.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using InA = ILNumerics.InArray<System.SByte>; 
using OutA = ILNumerics.OutArray<System.SByte>;
using TRet = ILNumerics.RetArray<System.SByte>;
using ST = System.Int32; 

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum { 
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class SByte : UnaryBaseOutOfPlace<sbyte, ILNumerics.Array<sbyte>, InA, OutA, TRet,  
    Storage<sbyte>, ST, ILNumerics.Array<ST>, ILNumerics.InArray<ST>, ILNumerics.OutArray<ST>, ILNumerics.RetArray<ST>,  
    Storage<ST>> {
        public SByte() { }
        internal static SByte Instance = new SByte();
        [System.Security.SecuritySafeCriticalAttribute]
        unsafe public override void Strided64(Storage<sbyte> A, Storage<ST> Out) {
            int iOut = 0;
            ST* outPtr = (ST*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            global::System.SByte* aPtr = (global::System.SByte*)(void*)A.Handles[0].Pointer;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) 
            {             
                // Math.Sign(sbyte) yields -1, 0 or 1 as an int, e.g. -128 gives -1 and 127 gives
                // 1; Out is filled densely from its base offset in the iterator's order.
                outPtr[iOut] = System.Math.Sign(aPtr[i]);
                iOut++;
            }
        }
    }
}
