/*
 * Converts whole arrays element by element into unsigned integer arrays of 8, 32 or 64 bits, with
 * one sealed kernel class per source type, grouped by target type in the ToUInt8, ToUInt64 and
 * ToUInt32 namespaces. Each kernel plugs into UnaryBaseOutOfPlace through its Strided64 override,
 * which receives an input storage and an output storage that already exists. The override walks
 * A's elements in the order that Out's storage order dictates and writes each converted value to
 * the next consecutive slot of Out, starting at Out's base offset. Each class exposes one shared
 * static Instance and declares no instance fields of its own.
 */
using System;
using ILNumerics;
using ILNumerics.Core.Functions.Base;
using ILNumerics.Core.Functions.Base.Unary;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt8 {
    /// <summary>
    /// Narrows long to byte; in the default unchecked context the cast keeps only the low 8 bits,
    /// so 300 becomes 44 and -1 becomes 255.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
                      , byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {

        /// <summary>
        /// Shared kernel object; callers can reuse it, since the class stores no per-call data in
        /// fields of its own.
        /// </summary>
        internal static Int64 Instance = new Int64();

        /// <summary>
        /// Fills Out from A. Here o counts the elements written, while t, produced by A's iterator,
        /// indexes A's native buffer, so a strided or permuted A is read in the order that matches
        /// Out's layout and written densely.
        /// </summary>
        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<long> A, Storage<byte> Out) {
            int o = 0;
            // The base offset is added without scaling because a byte element is one byte wide, so
            // an element count and a byte count coincide here.
            var p_out = (byte*)(Out.Handles[0].Pointer + Out.S.BaseOffset);
            // No offset is added for A; the indices t from the iterator are applied directly to
            // the start of A's native buffer.
            var p_A = (long*)(A.Handles[Locations.Native].Pointer);
            // Passing Out's storage order makes the read order follow the output layout; for an
            // empty A the loop body never runs and Out is left untouched.
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (byte)p_A[t];
                // o advances once per element, so Out must have room for as many elements past its
                // base offset as the iterator yields.
                o++;
            }
        }

    }

    /// <summary>
    /// Converts float to byte by truncating toward zero, so 3.7f gives 3; under the C# rules for
    /// unchecked conversions, NaN or a value outside 0..255 gives an unspecified result.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>
                      , byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {

        internal static Single Instance = new Single();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<float> A, Storage<byte> Out) {
            int o = 0;
            var p_out = (byte*)(Out.Handles[0].Pointer + Out.S.BaseOffset);
            var p_A = (float*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                // Fractions are dropped, not rounded: 0.9f becomes 0 and 255.9f becomes 255.
                p_out[o] = (byte)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Converts double to byte with the same truncation toward zero, so -0.5 becomes 0 and 255.999
    /// becomes 255; out-of-range values and NaN give an unspecified byte.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>
                      , byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {

        internal static Double Instance = new Double();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<double> A, Storage<byte> Out) {
            int o = 0;
            var p_out = (byte*)(Out.Handles[0].Pointer + Out.S.BaseOffset);
            var p_A = (double*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                // Each element is converted as it is read, with no intermediate buffer between A
                // and Out.
                p_out[o] = (byte)p_A[t];
                o++;
            }
        }
    }
}




namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt64 {
    /// <summary>
    /// Converts fcomplex to ulong through the explicit conversion operator that fcomplex defines;
    /// that operator decides how the real and imaginary parts are used.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static FComplex Instance = new FComplex();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<fcomplex> A, Storage<ulong> Out) {
            int o = 0;
            // Here BaseOffset counts elements, so it is multiplied by sizeof(ulong), which is 8,
            // to get a byte distance before the pointer cast; a base offset of 3 moves the start
            // 24 bytes in.
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset*sizeof(ulong));
            var p_A = (fcomplex*)(A.Handles[Locations.Native].Pointer);
            // Element o of the output then lies 8 * o bytes past that start, whatever strides A
            // has.
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }

    }

    /// <summary>
    /// Converts complex to ulong through the explicit conversion operator defined on complex.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static Complex Instance = new Complex();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<complex> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset*sizeof(ulong));
            var p_A = (complex*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }

    }

    /// <summary>
    /// Widens byte to ulong; every input value fits, so no data is lost.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static Byte Instance = new Byte();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<byte> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (byte*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                // The byte cast leaves a byte source unchanged, and the assignment then widens it
                // to ulong with zero-filled upper bits, so 200 stays 200.
                p_out[o] = (byte)p_A[t];
                o++;
            }
        }

    }

    /// <summary>
    /// Converts sbyte to ulong by sign extension in the default unchecked context, so -1 becomes
    /// 18446744073709551615 and -128 becomes 18446744073709551488, while non-negative values are
    /// kept.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static SByte Instance = new SByte();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<sbyte> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (sbyte*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Widens ushort to ulong with zero-filled upper bits, so 65535 stays 65535.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static UInt16 Instance = new UInt16();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<ushort> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (ushort*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Converts short to ulong; negative values wrap modulo 2^64, so -2 becomes
    /// 18446744073709551614.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static Int16 Instance = new Int16();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<short> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (short*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Widens uint to ulong without loss; 4294967295 stays 4294967295.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static UInt32 Instance = new UInt32();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<uint> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (uint*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Converts int to ulong by sign extension, so -1 becomes 18446744073709551615 and non-negative
    /// values are kept.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static Int32 Instance = new Int32();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<int> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (int*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Converts float to ulong by truncating toward zero, so 2.75f gives 2; negative values below
    /// -1, NaN, and values past the ulong range give an unspecified result in the unchecked
    /// context.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static Single Instance = new Single();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<float> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (float*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Converts double to ulong with truncation toward zero, so 1e10 gives 10000000000 and 7.9
    /// gives 7; out-of-range values and NaN give an unspecified result.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>
                      , ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        internal static Double Instance = new Double();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<double> A, Storage<ulong> Out) {
            int o = 0;
            var p_out = (ulong*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(ulong));
            var p_A = (double*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                // Values that double holds exactly up to 2^53 convert exactly; larger inputs carry
                // the spacing between doubles into the result.
                p_out[o] = (ulong)p_A[t];
                o++;
            }
        }
    }
}

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt32 {

    /// <summary>
    /// Converts fcomplex to uint through the explicit conversion operator that fcomplex defines for
    /// uint.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>
                      , uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        internal static FComplex Instance = new FComplex();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<fcomplex> A, Storage<uint> Out) {
            int o = 0;
            // BaseOffset is scaled by sizeof(uint), which is 4, to get a byte distance; a base
            // offset of 3 starts the output 12 bytes into Out's buffer.
            var p_out = (uint*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(uint));
            var p_A = (fcomplex*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (uint)p_A[t];
                o++;
            }
        }

    }

    /// <summary>
    /// Converts complex to uint through the explicit conversion operator defined on complex.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>
                      , uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        internal static Complex Instance = new Complex();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<complex> A, Storage<uint> Out) {
            int o = 0;
            var p_out = (uint*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(uint));
            var p_A = (complex*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (uint)p_A[t];
                o++;
            }
        }

    }

    /// <summary>
    /// Widens byte to uint; the byte cast on a byte source changes nothing, so 255 stays 255.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>
                      , uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        internal static Byte Instance = new Byte();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<byte> A, Storage<uint> Out) {
            int o = 0;
            var p_out = (uint*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(uint));
            var p_A = (byte*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (byte)p_A[t];
                o++;
            }
        }

    }

    /// <summary>
    /// Converts sbyte to uint by sign extension to 32 bits, so -1 becomes 4294967295 and -128
    /// becomes 4294967168.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>
                      , uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        internal static SByte Instance = new SByte();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<sbyte> A, Storage<uint> Out) {
            int o = 0;
            var p_out = (uint*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(uint));
            var p_A = (sbyte*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (uint)p_A[t];
                o++;
            }
        }
    }

    /// <summary>
    /// Widens ushort to uint; the ushort cast leaves the source unchanged, and the assignment
    /// zero-fills the upper 16 bits.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>
                      , uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        internal static UInt16 Instance = new UInt16();

        [System.Security.SecuritySafeCriticalAttribute]
        public unsafe override void Strided64(Storage<ushort> A, Storage<uint> Out) {
            int o = 0;
            var p_out = (uint*)(Out.Handles[0].Pointer + Out.S.BaseOffset * sizeof(uint));
            var p_A = (ushort*)(A.Handles[Locations.Native].Pointer);
            foreach (var t in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[o] = (ushort)p_A[t];
                // As in every kernel here, o ends equal to the number of elements the iterator
                // yielded, which is how many slots of Out were written.
                o++;
            }
        }
    }
}
