/*
 * Converts array elements of complex, integer and floating-point types into 16-bit signed
 * integers, with one sealed kernel class per source type, each holding a shared Instance. Every
 * Strided64 override follows the same path: it fixes the output pointer at Out's base offset, asks
 * A's shape for an iterator in Out's storage order, and casts each visited source element into the
 * next consecutive output slot. The classes share no state, so they differ only in the source
 * pointer type and the cast applied, which decides how out-of-range values end up.
 */
using ILNumerics.Core.StorageLayer;
using System;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt16 {
    [SecuritySafeCritical]
    sealed class  FComplex  : UnaryBaseOutOfPlace<ILNumerics.fcomplex,  Array<ILNumerics.fcomplex>,  InArray<ILNumerics.fcomplex>,  OutArray<ILNumerics.fcomplex>,  RetArray<ILNumerics.fcomplex>,  Storage<ILNumerics.fcomplex>,  
                                                     short,  Array<short>,  InArray<short>,  OutArray<short>,  RetArray<short>,  Storage<short>>
    {
        /// <summary>
        /// Shared kernel object; Strided64 touches no fields, so reusing it across calls needs no
        /// reset.
        /// </summary>
        internal static FComplex Instance = new FComplex();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<short> Out) {
            int idxout = 0;
            // Writes start at Out's base offset and run contiguously, so Out needs at least as
            // many elements past that offset as the iterator yields.
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            fcomplex* pA = (fcomplex*)A.Handles[0].Pointer;
            // Yielded values are used unshifted as offsets from the start of A's buffer, while the
            // output side was already shifted by its base offset.
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class  Complex  : UnaryBaseOutOfPlace<ILNumerics.complex,  Array<ILNumerics.complex>,  InArray<ILNumerics.complex>,  OutArray<ILNumerics.complex>,  RetArray<ILNumerics.complex>,  Storage<ILNumerics.complex>,  
                                                     short,  Array<short>,  InArray<short>,  OutArray<short>,  RetArray<short>,  Storage<short>>
    {
        internal static Complex Instance = new Complex();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<complex> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            complex* pA = (complex*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>,  OutArray<byte>, RetArray<byte>,   Storage<byte> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static Byte Instance = new Byte();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<byte> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            byte* pA = (byte*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // Widening conversion: every byte value from 0 to 255 fits in short, so the result
                // is exact.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>,  OutArray<sbyte>, RetArray<sbyte>,   Storage<sbyte> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static SByte Instance = new SByte();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<sbyte> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            sbyte* pA = (sbyte*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // Every sbyte fits in short and the sign is kept, so -5 stays -5.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>,  OutArray<uint>, RetArray<uint>,   Storage<uint> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static UInt32 Instance = new UInt32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<uint> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            uint* pA = (uint*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // In the default unchecked context only the low 16 bits survive and are read as
                // signed; for example, 40000 becomes 40000 - 65536 = -25536.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>,  OutArray<int>, RetArray<int>,   Storage<int> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static Int32 Instance = new Int32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<int> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int* pA = (int*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // Only the low 16 bits are kept; for example, 70000 becomes 70000 - 65536 = 4464,
                // while values from -32768 to 32767 pass unchanged.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>,  OutArray<ulong>, RetArray<ulong>,   Storage<ulong> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static UInt64 Instance = new UInt64();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ulong> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ulong* pA = (ulong*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // The same bit truncation applies from 64 bits; for example, 65537 keeps its low
                // 16 bits and becomes 1.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>,  OutArray<long>, RetArray<long>,   Storage<long> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static Int64 Instance = new Int64();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            long* pA = (long*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // Negative values also keep their low 16 bits; for example, -70000 leaves the bit
                // pattern 61072, which reads as -4464 as a signed short.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>,  OutArray<float>, RetArray<float>,   Storage<float> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static Single Instance = new Single();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* pA = (float*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // The cast truncates toward zero, so 3.9f gives 3 and -3.9f gives -3; only values
                // whose truncation lies within -32768 to 32767 convert exactly.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>,  OutArray<double>, RetArray<double>,   Storage<double> , 
                                                     short, Array<short>,    InArray<short>,    OutArray<short>,   RetArray<short>,    Storage<short>>
    {
        internal static Double Instance = new Double();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<short> Out) {
            int idxout = 0;
            short* pout = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* pA = (double*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                // Same truncation toward zero as the float kernel; for example, 100.99 becomes 100
                // and -0.5 becomes 0.
                pout[idxout++] = (short)pA[in1];
            }
        }
    }
}
