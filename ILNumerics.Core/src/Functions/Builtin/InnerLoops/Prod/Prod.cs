/*
 * Computes products along the last dimension of a strided array, with one kernel class per element
 * type, each overriding Strided64 with the same walk and differing only in element type and
 * multiply. A call writes len consecutive output elements starting at linear output index start,
 * so a caller can split one reduction across several calls. Each descriptor is read as: dimension
 * count at index 0, a byte offset at index 2, then per-dimension last indices (extent minus one),
 * then per-dimension byte strides. The outer coordinates are derived from start once and then
 * advanced odometer-style, while an inner loop multiplies along the reduced last dimension and
 * stores one product per output element.
 */
using ILNumerics.Core.StorageLayer;
using System;
using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prod {
    /// <summary>
    /// Product kernel for single-precision complex elements; the running product starts at
    /// fcomplex.One and uses the fcomplex multiply operator.
    /// </summary>
    internal class FComplex : ReduceSameTypeBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            // Number of input dimensions, including the reduced last one.
            uint dims = (uint)bsdIn[0];
            // Per-dimension last indices: each entry holds extent minus one, which is why every
            // use adds 1 before counting or dividing.
            long* pInLen = bsdIn + 3;
            // Input byte strides follow directly after the dims last-index entries.
            long* pSrcInc = bsdIn + 3 + dims;
            // Output strides are found at an offset computed from the input dimension count, so
            // both descriptors must list the same number of dimensions.
            long* oSrcInc = bsdOut + 3 + dims;
            // The last dimension is the reduced one, and its extent is the number of factors per
            // product; for example, a stored last index of 4 gives 5 factors.
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Byte step between consecutive factors along the reduced dimension.
            long inc = *(pSrcInc + (dims - 1));

            // From here on, dims counts only the outer dimensions that select an output element;
            // for a 1-D input it becomes 0.
            dims -= 1;
            // One coordinate per outer dimension; Math.Max keeps the buffer at least one long, so
            // the write through *coords below stays in bounds when dims is 0.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            // Move both base pointers past their descriptors' byte offsets before any coordinate
            // arithmetic.
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            // Split start into mixed-radix coordinates, fastest dimension first. Example with
            // outer extents 4 and 3 (stored 3 and 2) and start 7: coords[0] = 7 % 4 = 3, startElm
            // = 1; coords[1] = 1 % 3 = 1, startElm = 0. Both pointers then move 3 strides along
            // dimension 0 and 1 stride along dimension 1.
            int r = 0;
            // The loop stops once startElm reaches 0, because all higher coordinates are then
            // zero.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            // Zero the coordinates the split did not reach, so the odometer below starts from a
            // fully defined state.
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // Each product starts at the multiplicative identity, so a line with no elements
                // would yield 1.
                fcomplex prod = fcomplex.One;
                byte* pIn = pSrc;
                // Multiply the elementsPerLine factors of the current line, stepping by the
                // last-dimension stride; pSrc itself stays at the line start.
                while (m-- > 0) {
                    prod *= *((fcomplex*) pIn);
                    pIn += inc;
                }
                *((fcomplex*) pDest) = prod;
                // len counts the outputs still to write in this call; the loop ends right after
                // the last one is stored.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Odometer step: if coordinate i can still grow, move both pointers one stride
                    // along dimension i and stop. Continuing the example, from (3,1) dimension 0
                    // is at its last index 3, so it wraps to 0 and dimension 1 moves from 1 to 2.
                    // That selects the element at linear index 8.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap dimension i: undo its pInLen[i] steps on both pointers, reset it to 0,
                    // then carry into dimension i+1.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared kernel instance; new hides the inherited member of the same name, so code that
        /// reaches it through this type gets this product kernel.
        /// </summary>
        internal new static FComplex Instance = new FComplex();
    }
    /// <summary>
    /// Same kernel for double-precision complex elements; only the accumulator type and its
    /// identity differ from the fcomplex version.
    /// </summary>
    internal class Complex : ReduceSameTypeBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            // Number of factors per output, read as the last dimension's stored last index plus
            // one.
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Stack buffer for the outer coordinates, at least one element long.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            // Descriptor index 2 holds a byte offset into each buffer, applied once here.
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Same mixed-radix split of start: each coordinate is the remainder modulo that
            // dimension's extent.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            // Dimensions above the highest nonzero digit of start are set to 0.
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // complex.One is the identity for the running product.
                complex prod = complex.One;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Complex multiply of the running product by the next factor, read through the
                    // byte pointer.
                    prod *= *((complex*) pIn);
                    pIn += inc;
                }
                *((complex*) pDest) = prod;
                // Break before advancing, so the pointers are not moved past the last written
                // output.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Increment the lowest outer coordinate that is still below its last index.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // A coordinate at its last index rolls back to 0; subtracting stride times
                    // last index returns the pointers to that dimension's first position.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for complex product reductions.
        /// </summary>
        internal new static Complex Instance = new Complex();
    }
    /// <summary>
    /// Kernel for float elements; products accumulate in float, so very large or very small
    /// products become infinity or zero in single precision.
    /// </summary>
    internal class Single : ReduceSameTypeBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            // Factors per product along the reduced last dimension.
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer-dimension coordinates; the reduced dimension needs none, since the inner loop
            // walks it directly.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];                                                                               
                                                                                             
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Place both pointers at output element start before the main loop.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            // Clear the coordinates left unset by the split.
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // Float accumulator set to 1, the empty product.
                float prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Each factor is read as a float at the current byte address; inc is whatever
                    // byte step the descriptor gives.
                    prod *= *((float*) pIn);
                    pIn += inc;
                }
                *((float*) pDest) = prod;
                // Stop once len outputs are written.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Carry logic over the outer dimensions, lowest first.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Return to the first position of dimension i and carry to the next dimension.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for float products.
        /// </summary>
        internal new static Single Instance = new Single();
    }
    /// <summary>
    /// Kernel for long elements; the accumulator is a long, so a product beyond its range wraps
    /// under unchecked arithmetic (the C# default) and throws OverflowException under checked
    /// arithmetic.
    /// </summary>
    internal class Int64 : ReduceSameTypeBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Byte stride between factors of one product.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates, sized at least one.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Derive the starting coordinates and pointer positions from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;

            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // Integer empty product.
                long prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // 64-bit multiply with no widening.
                    prod *= *((long*) pIn);
                    pIn += inc;
                }
                *((long*) pDest) = prod;
                // Ends after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Advance the lowest coordinate that has room.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap and carry.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for long products.
        /// </summary>
        internal new static Int64 Instance = new Int64();
    }
    /// <summary>
    /// Kernel for ulong elements, with the product accumulated as ulong.
    /// </summary>
    internal class UInt64 : ReduceSameTypeBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Stride along the reduced dimension.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinate buffer.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Starting coordinates from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // Unsigned accumulator starting at 1.
                ulong prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // The element is loaded through a long pointer and cast to ulong; in an
                    // unchecked context the cast keeps the 64-bit pattern, so the factor equals
                    // the stored ulong.
                    prod *= (ulong) (*((long*) pIn));
                    pIn += inc;
                }
                *((long*) pDest) = (long) prod;
                // Stop after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Odometer increment.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap dimension i.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for ulong products.
        /// </summary>
        internal new static UInt64 Instance = new UInt64();
    }
    /// <summary>
    /// Kernel for int elements; a product beyond the int range wraps under unchecked arithmetic.
    /// </summary>
    internal class Int32 : ReduceSameTypeBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Reduced-dimension stride.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Split start into coordinates.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // int accumulator, with no widening to long.
                int prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // 32-bit multiply.
                    prod *= *((int*) pIn);
                    pIn += inc;
                }
                *((int*) pDest) = prod;
                // Ends after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Advance the lowest coordinate with room.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap and carry.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for int products.
        /// </summary>
        internal new static Int32 Instance = new Int32();
    }
    /// <summary>
    /// Kernel for uint elements, with the product accumulated as uint.
    /// </summary>
    internal class UInt32 : ReduceSameTypeBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Reduced-dimension stride.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Starting coordinates from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // Unsigned 32-bit accumulator.
                uint prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Unsigned multiply; under unchecked arithmetic it wraps modulo 2^32.
                    prod *= *((uint*) pIn);
                    pIn += inc;
                }
                *((int*) pDest) = (int)prod;
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Odometer increment.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap dimension i.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for uint products.
        /// </summary>
        internal new static UInt32 Instance = new UInt32();
    }
    /// <summary>
    /// Kernel for short elements.
    /// </summary>
    internal class Int16 : ReduceSameTypeBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Reduced-dimension stride.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Starting coordinates from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // 16-bit accumulator.
                short prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Compound assignment on short multiplies in int and converts back to short,
                    // so each step truncates to 16 bits; for example, 300 * 300 = 90000 is stored
                    // as 24464.
                    prod *= *((short*) pIn);
                    pIn += inc;
                }
                *((short*) pDest) = prod;
                // Ends after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Advance the lowest coordinate with room.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap and carry.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for short products.
        /// </summary>
        internal new static Int16 Instance = new Int16();
    }
    /// <summary>
    /// Kernel for ushort elements.
    /// </summary>
    internal class UInt16 : ReduceSameTypeBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Reduced-dimension stride.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Starting coordinates from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // Unsigned 16-bit accumulator.
                ushort prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Multiplies in int and converts back to ushort, keeping only the low 16 bits;
                    // for example, 256 * 256 stores 0.
                    prod *= *((ushort*) pIn);
                    pIn += inc;
                }
                *((ushort*) pDest) = prod;
                // Ends after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Odometer increment.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap dimension i.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for ushort products.
        /// </summary>
        internal new static UInt16 Instance = new UInt16();
    }
    /// <summary>
    /// Kernel for sbyte elements.
    /// </summary>
    internal class SByte : ReduceSameTypeBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Reduced-dimension stride.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Starting coordinates from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // 8-bit signed accumulator.
                sbyte prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Multiplies in int and converts back to sbyte, keeping the low 8 bits; for
                    // example, 16 * 8 = 128 becomes -128.
                    prod *= *((sbyte*) pIn);
                    pIn += inc;
                }
                *((sbyte*) pDest) = prod;
                // Ends after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Advance the lowest coordinate with room.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap and carry.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for sbyte products.
        /// </summary>
        internal new static SByte Instance = new SByte();
    }
    /// <summary>
    /// Kernel for byte elements.
    /// </summary>
    internal class Byte : ReduceSameTypeBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {
        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint dims = (uint)bsdIn[0];
            long* pInLen = bsdIn + 3;
            long* pSrcInc = bsdIn + 3 + dims;
            long* oSrcInc = bsdOut + 3 + dims;
            long elementsPerLine = *(pInLen + (dims - 1)) + 1;
            // Reduced-dimension stride.
            long inc = *(pSrcInc + (dims - 1));

            dims -= 1;
            // Outer coordinates.
            long* coords = stackalloc long[Math.Max((int)dims, 1)];
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // calculate starting coordinates and new position
            long startElm = *coords = start;
            int r = 0;
            // Starting coordinates from start.
            for (; startElm > 0 && r < dims; ++r) {
                coords[r] = startElm % (pInLen[r] + 1);
                startElm /= (pInLen[r] + 1);
                pSrc += coords[r] * pSrcInc[r];
                pDest += coords[r] * oSrcInc[r];
            }
            for (; r < dims; ++r) // perform the remaining reset 'loops'
                coords[r] = 0;


            // process the remaining elements in len
            while (true) {
                // inner loop
                long m = elementsPerLine; 
                // 8-bit unsigned accumulator.
                byte prod = 1;
                byte* pIn = pSrc;
                while (m-- > 0) {
                    // Multiplies in int and converts back to byte, keeping the low 8 bits; for
                    // example, 16 * 16 = 256 stores 0.
                    prod *= *((byte*) pIn);
                    pIn += inc;
                }
                *((byte*) pDest) = prod;
                // Ends after len outputs.
                if (--len == 0) break;
                // calculate next position
                for (int i = 0; i < dims; i++) {
                    // Odometer increment.
                    if (coords[i] < pInLen[i]) {
                        pSrc += pSrcInc[i];
                        pDest += oSrcInc[i];
                        coords[i]++;
                        break;
                    }
                    // Wrap dimension i.
                    pSrc -= pSrcInc[i] * pInLen[i];
                    pDest -= oSrcInc[i] * pInLen[i];
                    coords[i] = 0;
                }
            }
        }

        /// <summary>
        /// Shared instance for byte products.
        /// </summary>
        internal new static Byte Instance = new Byte();
    }
}
