/*
 * Applies the complex tangent element by element, reading A through its own layout and writing Out
 * consecutively.
 */
using System;
using ILNumerics.Exceptions;
using System.Runtime.InteropServices;
using ILNumerics.Core.StorageLayer;
using System.Reflection;
using System.Reflection.Emit;
using ILNumerics.Core.Functions.Builtin.InnerLoops;


// Complex complex.Tan(Complex)  

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Tan {
    /// <summary>Element-wise loop.</summary>
    [System.Security.SecuritySafeCritical()]
    internal sealed class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> 
    { 
        [System.Security.SecuritySafeCritical()]
        public unsafe override void Strided64(Storage<complex> A, Storage<complex> Out) {
            int i = 0; 
            complex *Pout = (complex *)Out.Handles[0].Pointer + Out.S.BaseOffset;
            complex *PA = (complex *)A.Handles[0].Pointer;
            // The iterator yields A's storage offsets in the order Out stores its elements, so a
            // strided or permuted A still maps onto the i-th output slot.
            foreach (long r in A.S.Iterator(Out.S.StorageOrder)) {
                Pout[i++] = complex.Tan(PA[r]);
            }
        }

        internal static Complex Instance = new Complex();

    } 

}
