/*
 * Fills a contiguous run of elements with an arithmetic progression for double, integer, complex
 * and float element types. Each Continous64Inplace override turns the raw byte pointer into a
 * typed pointer advanced by start elements. It then writes first + k * step at each absolute index
 * k from start to start + len - 1. The value depends on the absolute index, not on the position
 * within the call, so covering a range with several calls of different start and len gives the
 * same values as one call.
 */
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.StorageLayerDeclarations;
using ILNumerics.Core.Functions.Allocations;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Counter {

    class Double : UnaryBaseInPlaceParameterized2<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

        /// <summary>
        /// For start = 2, len = 3, first = 1 and step = 0.5, elements 2, 3 and 4 receive 2.0, 2.5
        /// and 3.0, and elements before start are left untouched.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, double first, double step) {            
            double* pDIn = (double*)pIn + start;
            // Turns len into the exclusive end index, so start serves as both loop counter and
            // multiplier; with len = 0 the loop body never runs.
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = first + start * step;
            }
        }

        internal static Double Instance = new Double();
    }

    class UInt64 : UnaryBaseInPlaceParameterized2<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {
        
        /// <summary>
        /// The product and sum are formed in signed long arithmetic and cast back to ulong. In an
        /// unchecked context the resulting bits match unsigned arithmetic modulo 2^64.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, ulong first, ulong step) {            
            ulong* pDIn = (ulong*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = (ulong)((long)first + start * (long)step);
            }
        }

        internal static UInt64 Instance = new UInt64();
    }

    class Int64 : UnaryBaseInPlaceParameterized2<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
        
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, long first, long step) {            
            long* pDIn = (long*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = first + start * step;
            }
        }

        internal static Int64 Instance = new Int64();
    }

    class UInt32 : UnaryBaseInPlaceParameterized2<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        
        /// <summary>
        /// start and both operands are narrowed to int, so the arithmetic runs in 32 bits and, when
        /// unchecked, wraps modulo 2^32. The cast back to uint keeps that bit pattern.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, uint first, uint step) {            
            uint* pDIn = (uint*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = (uint)((int)first + (int)start * (int)step);
            }
        }

        internal static UInt32 Instance = new UInt32();
    }

    class Int32 : UnaryBaseInPlaceParameterized2<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        
        /// <summary>
        /// start is cast to int before the multiplication, so the product is computed in 32 bits
        /// rather than in long.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, int first, int step) {            
            int* pDIn = (int*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = first + (int)start * step;
            }
        }

        internal static Int32 Instance = new Int32();
    }

    class UInt16 : UnaryBaseInPlaceParameterized2<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        
        /// <summary>
        /// The operands are promoted to int for the arithmetic, and the final cast keeps only the
        /// low 16 bits when unchecked. For first = 65535 and step = 1, the element at index 1 gets
        /// 65536, stored as 0.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, ushort first, ushort step) {            
            ushort* pDIn = (ushort*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = (ushort)(first + (ushort)start * step);
            }
        }

        internal static UInt16 Instance = new UInt16();
    }

    class Int16 : UnaryBaseInPlaceParameterized2<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        
        /// <summary>
        /// The arithmetic runs in int after promotion, and the result is narrowed back to short,
        /// wrapping when unchecked.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, short first, short step) {            
            short* pDIn = (short*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = (short)(first + (short)start * step);
            }
        }

        internal static Int16 Instance = new Int16();
    }

    class Byte : UnaryBaseInPlaceParameterized2<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {
        
        /// <summary>
        /// A byte pointer needs no cast and advances one byte per element. With first = 250 and
        /// step = 10, index 0 gets 250 and index 1 gets 260, stored as 4.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, byte first, byte step) {            
            byte* pDIn = pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = (byte)(first + (byte)start * step);
            }
        }

        internal static Byte Instance = new Byte();
    }

    class SByte : UnaryBaseInPlaceParameterized2<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        
        /// <summary>
        /// For first = 127 and step = 1, index 1 yields 128, which the unchecked cast back to sbyte
        /// stores as -128.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, sbyte first, sbyte step) {            
            sbyte* pDIn = (sbyte*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = (sbyte)(first + (sbyte)start * step);
            }
        }

        internal static SByte Instance = new SByte();
    }

    class FComplex : UnaryBaseInPlaceParameterized2<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, fcomplex first, fcomplex step) {            
            fcomplex* pDIn = (fcomplex*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = first + (fcomplex)start * step;
            }
        }

        internal static FComplex Instance = new FComplex();
    }

    class Complex : UnaryBaseInPlaceParameterized2<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        
        /// <summary>
        /// The index passes through double before the conversion to complex, so it multiplies step
        /// as a real value; a long converts to double exactly only up to 2^53.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, complex first, complex step) {            
            complex* pDIn = (complex*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = first + (complex)(double)start * step;
            }
        }

        internal static Complex Instance = new Complex();
    }

    class Single : UnaryBaseInPlaceParameterized2<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        
        /// <summary>
        /// start * step converts the long index to float, which holds integers exactly only up to
        /// 2^24. Beyond that, neighbouring indices such as 2^24 and 2^24 + 1 give the same value.
        /// </summary>
        public override unsafe void Continous64Inplace(byte* pIn, long start, long len, float first, float step) {            
            float* pDIn = (float*)pIn + start;
            len += start;
            for (; start < len; ++start) {
                *pDIn++ = first + start * step;
            }
        }

        internal static Single Instance = new Single();
    }
}
