/*
 * Copies an fcomplex storage into a complex storage, converting each element with the
 * fcomplex-to-complex cast. Strided64 walks the source through its iterator and fills the target
 * densely. A static instance is kept for reuse.
 */
using System;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToComplex {
    using ILNumerics.Core.StorageLayer;
    using static ILNumerics.Globals;
    
    /// <summary>
    /// Core function for transforming the array type to 'complex'
    /// </summary>
    [SecuritySafeCritical]
    sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>,
                                                           complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<complex> Out)
        {
            int k = 0;
            fcomplex* A_ptr = (fcomplex*)A.Handles[0].Pointer; 
            // Only the output pointer is shifted by its base offset, so writing starts at Out's
            // base offset; each value the iterator yields is used unchanged as an element offset
            // into A's buffer.
            complex* Out_ptr = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // Asking A's iterator for Out's storage order makes the k-th source element visited
            // land in the k-th output slot.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                Out_ptr[k++] = (complex)A_ptr[i];
            }
        }

        internal static FComplex Instance = new FComplex();
    }
}
