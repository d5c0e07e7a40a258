/*
 * Converts each double of A into a complex element of Out, with the same strided walk as the
 * element-wise loops but differing input and output element types.
 */
using System;
using ILNumerics.Exceptions;
using System.Runtime.InteropServices;
using ILNumerics.Core.StorageLayer;
using System.Reflection;
using System.Reflection.Emit;
using ILNumerics.Core.Functions.Builtin.InnerLoops;


// Complex to_complex(Double)  

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToComplex {
    /// <summary>Conversion loop.</summary>
    [System.Security.SecuritySafeCritical()]
    internal sealed class Double: UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> 
    { 
        [System.Security.SecuritySafeCritical()]
        public unsafe override void Strided64(Storage<double> A, Storage<complex> Out) {
            int i = 0;
            complex *Pchr = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // No base offset is added here; each offset r from A's iterator indexes Pdbl as it
            // comes.
            double *Pdbl = (double*)A.Handles[0].Pointer;
            foreach (long r in A.S.Iterator(Out.S.StorageOrder)) {
                // Implicit double-to-complex conversion; for three inputs, Out receives slots
                // BaseOffset, BaseOffset+1 and BaseOffset+2.
                Pchr[i++] = Pdbl[r];
            }
        }

        internal static Double Instance = new Double();

    }

}
