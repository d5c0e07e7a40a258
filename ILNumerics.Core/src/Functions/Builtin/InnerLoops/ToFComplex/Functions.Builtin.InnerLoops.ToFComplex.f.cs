/*
 * Converts int, ulong, long, float and double arrays into fcomplex storage, with one sealed class
 * per source type. Each class overrides Strided64 with the same loop. The first handle of the
 * source supplies a raw pointer, indexed by the values its iterator yields. The output pointer,
 * shifted by the output's base offset, is filled contiguously through a running counter.
 * Requesting the iterator in the output's storage order keeps the k-th visited source element
 * aligned with the k-th output slot. Every element goes through fcomplex's explicit cast, and each
 * class holds one static Instance created at type initialization.
 */
using System;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToFComplex {
    using ILNumerics.Core.StorageLayer;
    using static ILNumerics.Globals;
    
    /// <summary>
    /// Core function for transforming the array type to 'fcomplex'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>,
                                                           fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<int> A, Storage<fcomplex> Out)
        {
            int k = 0;
            int* A_ptr = (int*)A.Handles[0].Pointer; 
            // Adding BaseOffset makes the first write land at Out's base offset rather than at the
            // start of its buffer.
            fcomplex* Out_ptr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // The iterator alone sets the number of iterations; k is never compared with Out's
            // size, so Out must have room for every element A yields.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // The int-to-fcomplex result is whatever the cast operator defined by fcomplex
                // produces; the loop does not set any component itself.
                Out_ptr[k++] = (fcomplex)A_ptr[i];
            }
        }

        internal static Int32 Instance = new Int32();
    }

    /// <summary>
    /// Core function for transforming the array type to 'fcomplex'
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>,
                                                           fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ulong> A, Storage<fcomplex> Out)
        {
            int k = 0;
            ulong* A_ptr = (ulong*)A.Handles[0].Pointer; 
            fcomplex* Out_ptr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // The ulong source goes through the same fcomplex cast, so that operator decides
                // how large values are rounded.
                Out_ptr[k++] = (fcomplex)A_ptr[i];
            }
        }

        internal static UInt64 Instance = new UInt64();
    }

    /// <summary>
    /// Core function for transforming the array type to 'fcomplex'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>,
                                                           fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<fcomplex> Out)
        {
            int k = 0;
            long* A_ptr = (long*)A.Handles[0].Pointer; 
            fcomplex* Out_ptr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Signed long inputs use the identical pattern, and negative values are passed
                // straight to the cast.
                Out_ptr[k++] = (fcomplex)A_ptr[i];
            }
        }

        internal static Int64 Instance = new Int64();
    }

    /// <summary>
    /// Core function for transforming the array type to 'fcomplex'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>,
                                                           fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<fcomplex> Out)
        {
            int k = 0;
            float* A_ptr = (float*)A.Handles[0].Pointer; 
            fcomplex* Out_ptr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Each float element is read at offset i and written at slot k, the same indexing
                // as for the integer sources.
                Out_ptr[k++] = (fcomplex)A_ptr[i];
            }
        }

        internal static Single Instance = new Single();
    }

    /// <summary>
    /// Core function for transforming the array type to 'fcomplex'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>,
                                                           fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<fcomplex> Out)
        {
            int k = 0;
            double* A_ptr = (double*)A.Handles[0].Pointer; 
            fcomplex* Out_ptr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Any narrowing of double elements happens inside the fcomplex cast operator; the
                // loop itself performs no rounding.
                Out_ptr[k++] = (fcomplex)A_ptr[i];
            }
        }

        /// <summary>
        /// Static instance of the double converter, created once with the class.
        /// </summary>
        internal static Double Instance = new Double();
    }
}
