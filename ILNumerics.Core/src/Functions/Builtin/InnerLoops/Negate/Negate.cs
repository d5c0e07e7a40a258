/*
 * Negates arrays element by element, with one sealed class for each element type, each derived
 * from UnaryBaseInPlace and overriding only Strided64. Every override reads A through
 * A.S.Iterator, using Out's storage order. It writes the negated values one after another into
 * Out, starting at Out.S.BaseOffset. The signed and unsigned integer types go through C#'s integer
 * promotion and are cast back, so their results wrap instead of growing. Each class exposes one
 * static Instance, and the class itself declares no fields.
 */
using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Negate {
    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Double :
        UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<double> Out) {
            // perf_counter is the dense output position: it starts at 0 and grows by one for each
            // yielded element, so the k-th element visited is written at Out's base offset plus k,
            // whatever A's strides are.
            int perf_counter = 0;
            // Out is filled as one contiguous block from its BaseOffset on, so it must hold at
            // least as many elements as the iterator yields.
            double* a = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // Each adr from the iterator is added to the start of A's first buffer; A.S.BaseOffset
            // is not added here.
            double* da = (double*)A.Handles[0].Pointer;
            // Iterating in Out.S.StorageOrder makes the k-th element of the sequence the one that
            // belongs at position k of Out's layout.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = -*(da + adr);
        }

        /// <summary>
        /// One shared instance per element type; the class has no fields of its own.
        /// </summary>
        internal static Double Instance = new Double();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Single :
        UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<float> Out) {
            int perf_counter = 0;
            float* a = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* da = (float*)A.Handles[0].Pointer;
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = -*(da + adr);
        }

        internal static Single Instance = new Single();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Int64 :
        UnaryBaseInPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<long> Out) {
            int perf_counter = 0;
            long* a =(long*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            long* da = (long*)A.Handles[0].Pointer;
            // In an unchecked context, negating long.MinValue wraps back to long.MinValue; every
            // other value simply changes sign.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = -*(da + adr);
        }

        internal static Int64 Instance = new Int64();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class UInt32 :
        UnaryBaseInPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<uint> A, Storage<uint> Out) {
            int perf_counter = 0;
            uint* a = (uint*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            uint* da = (uint*)A.Handles[0].Pointer;
            // The uint is widened to long, negated and cast back, so in an unchecked context 5
            // becomes 4294967291 and 0 stays 0.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = (uint)(-*(da + adr));
        }

        internal static UInt32 Instance = new UInt32();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Int32 :
        UnaryBaseInPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<int> A, Storage<int> Out) {
            int perf_counter = 0;
            int* a = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int* da = (int*)A.Handles[0].Pointer;
            // -int already has type int, so the cast does nothing; in an unchecked context
            // int.MinValue negates to itself.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = (int)(-*(da + adr));
        }

        internal static Int32 Instance = new Int32();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class UInt16 :
        UnaryBaseInPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ushort> A, Storage<ushort> Out) {
            int perf_counter = 0;
            ushort* a = (ushort*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ushort* da = (ushort*)A.Handles[0].Pointer;
            // The ushort is promoted to int before negation, so 5 gives -5, which the cast turns
            // into 65531; 0 stays 0.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = (ushort)(-*(da + adr));
        }

        internal static UInt16 Instance = new UInt16();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Int16 :
        UnaryBaseInPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<short> A, Storage<short> Out) {
            int perf_counter = 0;
            short* a = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            short* da = (short*)A.Handles[0].Pointer;
            // The short is promoted to int, so -(-32768) is 32768, which the cast turns back into
            // -32768.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = (short)(-*(da + adr));
        }

        internal static Int16 Instance = new Int16();
    }
    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Byte :
        UnaryBaseInPlace<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<byte> A, Storage<byte> Out) {
            int perf_counter = 0;
            byte* a = (byte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            byte* da = (byte*)A.Handles[0].Pointer;
            // The byte is promoted to int, so 5 gives -5, which the cast turns into 251; 0 stays
            // 0.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = (byte)(-*(da + adr));
        }

        internal static Byte Instance = new Byte();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class SByte :
        UnaryBaseInPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {

        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<sbyte> A, Storage<sbyte> Out) {
            int perf_counter = 0; 
            sbyte* a = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            sbyte* da = (sbyte*)A.Handles[0].Pointer;
            // The sbyte is promoted to int, so -(-128) is 128, which the cast turns back into
            // -128.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = (sbyte)(-*(da + adr));
        }

        internal static SByte Instance = new SByte();
    }
}
