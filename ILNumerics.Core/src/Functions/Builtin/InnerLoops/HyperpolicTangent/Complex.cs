/*
 * Computes the complex hyperbolic tangent of each element of A into Out, walking A in Out's
 * storage order so results land consecutively. The shared Instance holds no state of its own.
 */
using System;
using ILNumerics.Exceptions;
using System.Runtime.InteropServices;
using ILNumerics.Core.StorageLayer;
using System.Reflection;
using System.Reflection.Emit;
using ILNumerics.Core.Functions.Builtin.InnerLoops;


// Complex complex.HyperpolicTangent(Complex)  

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.HyperpolicTangent {
    /// <summary>Element-wise loop.</summary>
    [System.Security.SecuritySafeCritical()]
    internal sealed class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> 
    { 
        [System.Security.SecuritySafeCritical()]
        public unsafe override void Strided64(Storage<complex> A, Storage<complex> Out) {
            int i = 0; 
            // Out is filled densely from its base offset, one slot per visited element of A.
            complex *Pout = (complex *)Out.Handles[0].Pointer + Out.S.BaseOffset;
            complex *PA = (complex *)A.Handles[0].Pointer;
            foreach (long r in A.S.Iterator(Out.S.StorageOrder)) {
                Pout[i++] = complex.Tanh(PA[r]);
            }
        }

        internal static Complex Instance = new Complex();

    } 

}
