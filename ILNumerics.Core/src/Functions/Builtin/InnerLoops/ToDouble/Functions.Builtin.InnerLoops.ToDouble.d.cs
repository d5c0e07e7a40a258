/*
 * Converts arrays of eleven element types (fcomplex, complex, byte, sbyte, ushort, short, uint,
 * int, ulong, long and float) into double storage, with one sealed class per source type. Every
 * class overrides Strided64 with the same loop. It takes a raw pointer to the first handle of the
 * source and an output pointer advanced by the output's base offset, then walks the source through
 * an iterator ordered like the output. Each yielded value is an element offset into the source
 * buffer, while a running counter writes the output contiguously, so the output holds the source
 * elements packed in its own storage order. No state survives between calls, and each class
 * creates one static Instance when the type is initialized.
 */
using System;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToDouble {
    using ILNumerics.Core.StorageLayer;
    using static ILNumerics.Globals;
    
    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<double> Out)
        {
            int k = 0;
            fcomplex* A_ptr = (fcomplex*)A.Handles[0].Pointer; 
            // The source pointer is not shifted by any base offset; each index the source iterator
            // yields is added to the bare handle pointer.
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // Requesting Out's storage order keeps the n-th source element visited aligned with
            // the n-th slot written, so the packed output matches the layout Out declares.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // The explicit cast operator of fcomplex decides which double each element
                // becomes; k advances once per element, so Out receives exactly as many values as
                // the iterator yields.
                Out_ptr[k++] = (double)A_ptr[i];
            }
        }

        /// <summary>
        /// Shared instance built once when the class is initialized; the loop uses only its
        /// arguments, so one instance can serve every call.
        /// </summary>
        internal static FComplex Instance = new FComplex();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<complex> A, Storage<double> Out)
        {
            int k = 0;
            complex* A_ptr = (complex*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // As with fcomplex, the conversion is the explicit operator supplied by the
                // complex type rather than a built-in numeric widening.
                Out_ptr[k++] = (double)A_ptr[i];
            }
        }

        internal static Complex Instance = new Complex();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<byte> A, Storage<double> Out)
        {
            int k = 0;
            byte* A_ptr = (byte*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Byte to double is an implicit widening and exact: 255 is stored as 255.0.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static Byte Instance = new Byte();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<sbyte> A, Storage<double> Out)
        {
            int k = 0;
            sbyte* A_ptr = (sbyte*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // The implicit conversion keeps the sign, so -128 becomes -128.0.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static SByte Instance = new SByte();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ushort> A, Storage<double> Out)
        {
            int k = 0;
            ushort* A_ptr = (ushort*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Every ushort value up to 65535 fits exactly in a double.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static UInt16 Instance = new UInt16();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<short> A, Storage<double> Out)
        {
            int k = 0;
            short* A_ptr = (short*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Short values from -32768 to 32767 convert without rounding.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static Int16 Instance = new Int16();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<uint> A, Storage<double> Out)
        {
            int k = 0;
            uint* A_ptr = (uint*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Even the largest uint, 4294967295, is below 2^53 and so converts exactly.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static UInt32 Instance = new UInt32();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<int> A, Storage<double> Out)
        {
            int k = 0;
            int* A_ptr = (int*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // All int values are exact in double because their magnitude never exceeds 2^31.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static Int32 Instance = new Int32();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ulong> A, Storage<double> Out)
        {
            int k = 0;
            ulong* A_ptr = (ulong*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // ulong values above 2^53 round to the nearest double: 9007199254740993 is stored
                // as 9007199254740992, so converting back to ulong may not reproduce the input.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static UInt64 Instance = new UInt64();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<double> Out)
        {
            int k = 0;
            long* A_ptr = (long*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // The same rounding applies beyond plus or minus 2^53; for example, long.MaxValue
                // 9223372036854775807 becomes 9223372036854775808.0, one more than the source
                // value.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        internal static Int64 Instance = new Int64();
    }

    /// <summary>
    /// Core function for transforming the array type to 'double'
    /// </summary>
    [SecuritySafeCritical]
    sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>,
                                                           double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// inner loop
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<double> Out)
        {
            int k = 0;
            float* A_ptr = (float*)A.Handles[0].Pointer; 
            double* Out_ptr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                // Float to double widening loses nothing: 0.1f keeps the same binary value, which
                // prints as 0.10000000149011612 in double.
                Out_ptr[k++] = A_ptr[i];
            }
        }

        /// <summary>
        /// Like the other ten classes, this one creates a single static instance at type
        /// initialization.
        /// </summary>
        internal static Single Instance = new Single();
    }
}
