/*
 * Reduces a strided array along its last dimension to the largest element of each slice, for
 * fcomplex, complex and float elements; any NaN in a slice makes that slice's result NaN. Each of
 * the three classes has the same two kernels: Strided64Indices also writes the winner's zero-based
 * position in its slice as a long to a third buffer, and Strided64 writes only the value. Both
 * read the dimension count, base offsets, per-dimension highest indices and byte steps from the
 * bsdIn and bsdOut descriptor blocks. They move the pointers to the slice numbered start, then
 * walk the outer dimensions like an odometer, scanning one slice per stop until len runs out. All
 * working state lives in locals and stack memory, so nothing is kept between calls.
 */
using System;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max_npNaN
{
#pragma warning disable //do not remove: block is auto-generated
    #region class declaration
    // >>>>> BEGIN generated code segment

    // ReSharper disable once PartialTypeWithSinglePart
    internal class FComplex:
        ReduceSameTypeBaseIndices<fcomplex, Array<fcomplex>,
                        InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>,
                        Storage<fcomplex>>
    {
    #endregion

        #region internal instance variable
        /// <summary>
        /// One shared object for fcomplex reductions; the class declares no instance fields, so
        /// callers can reuse this object instead of creating new ones.
        /// </summary>
        internal static FComplex Instance = new FComplex();
        #endregion

        #region overrides of BinaryBases

        #region Indices
        /// <summary>
        /// For each slice it visits, writes the maximum along the last dimension to pDest and that
        /// element's position within the slice as a long to pIndices; start selects the first slice
        /// in outer-dimension order and len bounds how many slices are written.
        /// </summary>
        unsafe public override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices,
                                             long start, 
                                              long len,
                                              long* bsdIn, long* bsdOut) {
            // bsdIn[0] is the dimension count. After three header entries are skipped,
            // bsdIn[0..NDim-1] holds each dimension's highest index (length minus one), and the
            // next NDim entries hold its byte step.
            uint NDim = (uint)*bsdIn; bsdIn += 3;
            // Steps are added to byte pointers unscaled, so they are byte distances, not element
            // counts.
            long* xDimAndDelta = bsdIn + NDim;
            // Output steps start NDim entries past bsdOut[3], based on the original NDim, so they
            // must be located before NDim is decremented below.
            long* stepsOut = (long*)(bsdOut + 3) + NDim;
            // Index-buffer steps start 3*NDim entries past bsdOut[6]; like stepsOut, this reads
            // the undecremented NDim.
            long* stepsIndOut = (long*)(bsdOut + 6) + 3 * NDim;
            
            // precalculated values
            long assignmentLength = *(bsdIn + (NDim - 1)) + 1;
            // Byte distance between neighbours in the reduced (last) dimension; together with
            // assignmentLength it describes one whole slice.
            long copyStride = *(xDimAndDelta + (NDim - 1));
            // From here on, NDim counts only the outer dimensions that the odometer walks; the
            // reduced dimension is handled entirely by the inner loop.
            --NDim; // NDim-1 will always be used and not NDim.
            // At least one slot is allocated, so *count stays writable when the input has a single
            // dimension and no outer dimension remains.
            long* count = stackalloc long[Math.Max((int)NDim, 1)];  // NOT initialized
            // Counters from index 1 up start at zero; counter 0 is set from start below.
            int C = 1; 
            for (; C < NDim; C++) count[C] = 0;

            // increment src and dest. pointers
            // note: assignmentLength corresponds to the size of the first dimension
            //       (it is always possible to bring a...b into the right order)
            pSrc += *(bsdIn - 1); // base offset: bsdIn[2] before the shift above
            // bsdOut[2] is the destination's byte base offset; pIndices gets no base offset and
            // starts at the address it was given.
            pDest += bsdOut[2];
            long startIdx = start;
            *count = startIdx;
            C = 0;
            // Splits start into per-dimension counters, lowest outer dimension first, using
            // xDimAndDelta[C] + 1 as the base of each digit. Example: start = 5 with base 3 in
            // dimension 0 gives count[0] = 2, and startIdx becomes 1 for dimension 1.
            while (startIdx > 0) {
                // Ends the split once every outer dimension has a digit; any part of startIdx
                // still left then moves no pointer.
                if (C == NDim) break;
                count[C] = startIdx % (xDimAndDelta[C] + 1);
                startIdx /= (xDimAndDelta[C] + 1);
                // Each digit times its dimension's step moves the source; the output and index
                // pointers move by the same digit with their own steps.
                pSrc += count[C] * *(xDimAndDelta + C);
                pDest += count[C] * stepsOut[C];
                pIndices += count[C] * stepsIndOut[C];
                ++C;
            }
            // Dimensions the split did not reach start at index 0; when start is 0 this also
            // overwrites count[0].
            for (; C < NDim; ) 
                count[C++] = 0;
        // Each visit scans one whole slice from its first element; the odometer below jumps back
        // here after moving all three pointers to the next slice.
        Step_2:     // inner loop
            long qty = 0;
            // idx is a position inside the slice (0 = first element), not a linear index into the
            // whole array.
            long idx = 0;
            // Seeded with the slice's first element, so no sentinel value for the type is needed;
            // comparing it with itself at qty 0 changes nothing unless it is NaN.
            var max = *(fcomplex*)(pSrc);
            for (; qty < assignmentLength; qty++)
            {
                // Elements are addressed from the slice start as pSrc + qty * copyStride, which
                // leaves pSrc on the first element for the odometer.
                var val = *(fcomplex*) (pSrc + qty * copyStride);
                // A NaN ends the scan at once and becomes the result, so later elements are never
                // read: 3, NaN, 9 gives NaN at index 1.
                if (fcomplex.IsNaN(val))
                {
                    max = val;
                    idx = qty;
                    break;
                }

                // Strict greater-than keeps the earliest of equal maxima: 3, 7, 7, 2 gives 7 at
                // index 1.
                if (val > max)
                {
                    max = val;
                    idx = qty;
                }
            }
            // copy it
            *(fcomplex*)pDest = max;
            *(long*) pIndices = idx;
            // increment @n-1 dims
            if (len-- == 0) goto Exit;
            // The len test above reads len before decrementing it, so len = 2 lets three slices be
            // written. The odometer advances the first outer counter that is below its highest
            // index and restarts the scan. Counters already at their limit are rewound to 0, and
            // the carry moves on. With highest indices 2 and 1 the stops are (0,0), (1,0), (2,0),
            // (0,1), (1,1), (2,1).
            for (C = 0; C < NDim; C++)
            {
                // bsdIn[C] is the highest index of dimension C, so the counter runs from 0 to
                // bsdIn[C] inclusive.
                if (count[C] < *(bsdIn + C))
                {
                    pSrc += *(xDimAndDelta + C);
                    pDest += stepsOut[C];
                    pIndices += stepsIndOut[C];
                    ++count[C];
                    goto Step_2; 
                }

                // Takes back the bsdIn[C] steps made in dimension C, returning each pointer to
                // index 0 there before the carry.
                pSrc -= *(xDimAndDelta + C) * (*(bsdIn + C));
                pDest -= stepsOut[C] * (*(bsdIn + C));
                pIndices -= stepsIndOut[C] * (*(bsdIn + C));
                count[C] = 0;
            }
            // Reached only when every counter has wrapped, which leaves all pointers on the first
            // slice; with no outer dimension, the same slice is rescanned. In both cases only len
            // ends the loop.
            goto Step_2;
        Exit: return;
        }
        #endregion
        #region non-Indices
        /// <summary>
        /// The same walk as Strided64Indices without an index buffer: one maximum per slice goes to
        /// pDest.
        /// </summary>
        unsafe public override void Strided64(byte* pSrc, byte* pDest,
                                              long start,
                                              long len,
                                              long* bsdIn, long* bsdOut) {
                                                  // Same descriptor layout as in Strided64Indices: the
                                                  // count comes first, three header entries are
                                                  // skipped, then come the highest indices and byte
                                                  // steps.
                                                  uint NDim = (uint)*bsdIn; bsdIn += 3;
                                                  long* xDimAndDelta = bsdIn + NDim;
                                                  // Only value output steps are located; this kernel
                                                  // reads no index-step block.
                                                  long* stepsOut = (long*)(bsdOut + 3) + NDim;

                                                  // precalculated values
                                                  long assignmentLength = *(bsdIn + (NDim - 1)) + 1;
                                                  long copyStride = *(xDimAndDelta + (NDim - 1));
                                                  --NDim; // NDim-1 will always be used and not NDim.
                                                  // Sized for at least one counter, so *count can be
                                                  // written for single-dimension input.
                                                  long* count = stackalloc long[Math.Max((int)NDim, 1)];  // NOT initialized
                                                  // C is reset to 0 before its first use below; here
                                                  // the counters are zeroed only after the start
                                                  // split.
                                                  int C = 1;
                                                  long startIdx = start;
                                                  *count = startIdx;
                                                  pSrc += *(bsdIn - 1); // base offset: bsdIn[2] before the shift above
                                                  pDest += bsdOut[2];

                                                  // advance offset to start position
                                                  C = 0;
                                                  // Converts start into counters and pointer offsets
                                                  // exactly as the indexed kernel does, minus the
                                                  // index pointer.
                                                  while (startIdx > 0) {
                                                      if (C == NDim) break;
                                                      count[C] = startIdx % (xDimAndDelta[C] + 1);
                                                          startIdx /= (xDimAndDelta[C] + 1);
                                                      pSrc += count[C] * *(xDimAndDelta + C);
                                                          pDest += count[C] * stepsOut[C];
                                                          ++C;
                                                  }
                                                  // Counters the split did not reach begin at 0.
                                                  for (; C < NDim; )
                                                      count[C++] = 0;
                                              Step_2:     // inner loop
                                                  long qty = assignmentLength;
                                                  fcomplex max, val;
                                                  // curSrc walks the slice while pSrc stays on the
                                                  // slice's first element, which the odometer's step
                                                  // and rewind arithmetic depends on.
                                                  byte* curSrc = pSrc;
                                                  max = *(fcomplex*) curSrc;
                                                  // qty counts the remaining elements down to zero, so
                                                  // the loop runs assignmentLength times at most.
                                                  for (; qty > 0; qty--) {
                                                      val = *(fcomplex*)curSrc;
                                                          // The first NaN becomes the slice result and stops
                                                          // the scan.
                                                          if (fcomplex.IsNaN(val))
                                                          {
                                                              max = val;
                                                              break;
                                                          }
                                                          // Strict comparison; equal later values leave max
                                                          // unchanged.
                                                          if (val > max) max = val;
                                                          curSrc += copyStride;
                                                  }
                                                  // copy it
                                                  *(fcomplex*)pDest = max;
                                                  // increment @n-1 dims
                                                  if (--len == 0) goto Exit;
                                                  // The len test above decrements first, so len = 2
                                                  // writes two slices. Then the odometer advances the
                                                  // lowest outer counter that still has room and
                                                  // carries past the ones at their limit.
                                                  for (C = 0; C < NDim; C++)
                                                  {
                                                      if (count[C] < *(bsdIn + C))
                                                      {
                                                          pSrc += *(xDimAndDelta + C);
                                                          pDest += stepsOut[C];
                                                          ++count[C];
                                                          goto Step_2; 
                                                      }

                                                      // Rewinds dimension C to index 0 before carrying
                                                      // into the next dimension.
                                                      pSrc -= *(xDimAndDelta + C) * (*(bsdIn + C));
                                                      pDest -= stepsOut[C] * (*(bsdIn + C));
                                                      count[C] = 0;
                                                  }
                                                  // Reached after every counter wrapped; the pointers
                                                  // are back on the first slice, and len alone stops
                                                  // the loop.
                                                  goto Step_2;
                                              Exit:
                                                  return;
        }
        #endregion
        #endregion
    }
    // !!!AUTOGENERATED CODE FILE, DO NOT CHANGE!!!
    #region class declaration
    // ReSharper disable once PartialTypeWithSinglePart
    internal class Complex:
        ReduceSameTypeBaseIndices<complex, Array<complex>,
                        InArray<complex>, OutArray<complex>, RetArray<complex>,
                        Storage<complex>>
    {
    #endregion

        #region internal instance variable
        /// <summary>
        /// Shared object for complex reductions; no instance fields are declared, so one object
        /// serves all calls.
        /// </summary>
        internal static Complex Instance = new Complex();
        #endregion

        #region overrides of BinaryBases

        #region Indices
        /// <summary>
        /// Same indexed reduction as FComplex.Strided64Indices, reading and writing complex
        /// elements.
        /// </summary>
        unsafe public override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices,
                                             long start, 
                                              long len,
                                              long* bsdIn, long* bsdOut) {
            // Descriptor layout and pointer setup match the fcomplex kernel; only the element type
            // read at each address differs.
            uint NDim = (uint)*bsdIn; bsdIn += 3;
            long* xDimAndDelta = bsdIn + NDim;
            long* stepsOut = (long*)(bsdOut + 3) + NDim;
            // As with the other kernels, this uses the undecremented NDim to reach the index-step
            // block.
            long* stepsIndOut = (long*)(bsdOut + 6) + 3 * NDim;
            
            // precalculated values
            long assignmentLength = *(bsdIn + (NDim - 1)) + 1;
            long copyStride = *(xDimAndDelta + (NDim - 1));
            --NDim; // NDim-1 will always be used and not NDim.
            long* count = stackalloc long[Math.Max((int)NDim, 1)];  // NOT initialized
            int C = 1; 
            for (; C < NDim; C++) count[C] = 0;

            // increment src and dest. pointers
            // note: assignmentLength corresponds to the size of the first dimension
            //       (it is always possible to bring a...b into the right order)
            pSrc += *(bsdIn - 1); // base offset: bsdIn[2] before the shift above
            pDest += bsdOut[2];
            long startIdx = start;
            *count = startIdx;
            C = 0;
            // Splits start into per-dimension counters and moves the source, output and index
            // pointers to that slice.
            while (startIdx > 0) {
                if (C == NDim) break;
                count[C] = startIdx % (xDimAndDelta[C] + 1);
                startIdx /= (xDimAndDelta[C] + 1);
                pSrc += count[C] * *(xDimAndDelta + C);
                pDest += count[C] * stepsOut[C];
                pIndices += count[C] * stepsIndOut[C];
                ++C;
            }
            for (; C < NDim; ) 
                count[C++] = 0;
        Step_2:     // inner loop
            long qty = 0;
            long idx = 0;
            // The first element seeds the running maximum, so no complex sentinel value is needed.
            var max = *(complex*)(pSrc);
            for (; qty < assignmentLength; qty++)
            {
                var val = *(complex*) (pSrc + qty * copyStride);
                // NaN detection is the complex type's own IsNaN; a hit ends the scan with that
                // element and its position.
                if (complex.IsNaN(val))
                {
                    max = val;
                    idx = qty;
                    break;
                }

                // Which value wins depends on the complex type's > operator; strict comparison
                // keeps the first of equal values.
                if (val > max)
                {
                    max = val;
                    idx = qty;
                }
            }
            // copy it
            *(complex*)pDest = max;
            *(long*) pIndices = idx;
            // increment @n-1 dims
            if (len-- == 0) goto Exit;
            // Same odometer over the outer dimensions, with the post-decrement len test above.
            for (C = 0; C < NDim; C++)
            {
                if (count[C] < *(bsdIn + C))
                {
                    pSrc += *(xDimAndDelta + C);
                    pDest += stepsOut[C];
                    pIndices += stepsIndOut[C];
                    ++count[C];
                    goto Step_2; 
                }

                // Undoes all steps taken in dimension C for all three pointers.
                pSrc -= *(xDimAndDelta + C) * (*(bsdIn + C));
                pDest -= stepsOut[C] * (*(bsdIn + C));
                pIndices -= stepsIndOut[C] * (*(bsdIn + C));
                count[C] = 0;
            }
            // All counters wrapped; the walk restarts at the first slice until len stops it.
            goto Step_2;
        Exit: return;
        }
        #endregion
        #region non-Indices
        /// <summary>
        /// Value-only complex reduction, the counterpart of Strided64Indices without the index
        /// buffer.
        /// </summary>
        unsafe public override void Strided64(byte* pSrc, byte* pDest,
                                              long start,
                                              long len,
                                              long* bsdIn, long* bsdOut) {
                                                  // Same descriptor parsing as the other kernels in
                                                  // this file.
                                                  uint NDim = (uint)*bsdIn; bsdIn += 3;
                                                  long* xDimAndDelta = bsdIn + NDim;
                                                  long* stepsOut = (long*)(bsdOut + 3) + NDim;

                                                  // precalculated values
                                                  long assignmentLength = *(bsdIn + (NDim - 1)) + 1;
                                                  long copyStride = *(xDimAndDelta + (NDim - 1));
                                                  --NDim; // NDim-1 will always be used and not NDim.
                                                  long* count = stackalloc long[Math.Max((int)NDim, 1)];  // NOT initialized
                                                  int C = 1;
                                                  long startIdx = start;
                                                  *count = startIdx;
                                                  pSrc += *(bsdIn - 1); // base offset: bsdIn[2] before the shift above
                                                  pDest += bsdOut[2];

                                                  // advance offset to start position
                                                  C = 0;
                                                  // Positions pSrc and pDest on the slice numbered
                                                  // start.
                                                  while (startIdx > 0) {
                                                      if (C == NDim) break;
                                                      count[C] = startIdx % (xDimAndDelta[C] + 1);
                                                          startIdx /= (xDimAndDelta[C] + 1);
                                                      pSrc += count[C] * *(xDimAndDelta + C);
                                                          pDest += count[C] * stepsOut[C];
                                                          ++C;
                                                  }
                                                  for (; C < NDim; )
                                                      count[C++] = 0;
                                              // Scans one slice through the running pointer
                                              // curSrc.
                                              Step_2:     // inner loop
                                                  long qty = assignmentLength;
                                                  complex max, val;
                                                  byte* curSrc = pSrc;
                                                  max = *(complex*) curSrc;
                                                  for (; qty > 0; qty--) {
                                                      val = *(complex*)curSrc;
                                                          // A NaN found by complex.IsNaN becomes the result
                                                          // and ends the scan.
                                                          if (complex.IsNaN(val))
                                                          {
                                                              max = val;
                                                              break;
                                                          }
                                                          // Complex > decides the winner; ties keep the
                                                          // earlier value.
                                                          if (val > max) max = val;
                                                          curSrc += copyStride;
                                                  }
                                                  // copy it
                                                  *(complex*)pDest = max;
                                                  // increment @n-1 dims
                                                  if (--len == 0) goto Exit;
                                                  // Pre-decrement len test above, then the odometer
                                                  // moves to the next slice.
                                                  for (C = 0; C < NDim; C++)
                                                  {
                                                      if (count[C] < *(bsdIn + C))
                                                      {
                                                          pSrc += *(xDimAndDelta + C);
                                                          pDest += stepsOut[C];
                                                          ++count[C];
                                                          goto Step_2; 
                                                      }

                                                      pSrc -= *(xDimAndDelta + C) * (*(bsdIn + C));
                                                      pDest -= stepsOut[C] * (*(bsdIn + C));
                                                      count[C] = 0;
                                                  }
                                                  // Restarts from the first slice after a full wrap.
                                                  goto Step_2;
                                              Exit:
                                                  return;
        }
        #endregion
        #endregion
    }
    // !!!AUTOGENERATED CODE FILE, DO NOT CHANGE!!!
    #region class declaration
    // ReSharper disable once PartialTypeWithSinglePart
    internal class Single:
        ReduceSameTypeBaseIndices<float, Array<float>,
                        InArray<float>, OutArray<float>, RetArray<float>,
                        Storage<float>>
    {
    #endregion

        #region internal instance variable
        /// <summary>
        /// Shared object for float reductions; the class has no instance fields.
        /// </summary>
        internal static Single Instance = new Single();
        #endregion

        #region overrides of BinaryBases

        #region Indices
        /// <summary>
        /// Indexed float reduction, with the same walk and descriptor layout as the complex
        /// kernels.
        /// </summary>
        unsafe public override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices,
                                             long start, 
                                              long len,
                                              long* bsdIn, long* bsdOut) {
            uint NDim = (uint)*bsdIn; bsdIn += 3;
            long* xDimAndDelta = bsdIn + NDim;
            long* stepsOut = (long*)(bsdOut + 3) + NDim;
            long* stepsIndOut = (long*)(bsdOut + 6) + 3 * NDim;
            
            // precalculated values
            long assignmentLength = *(bsdIn + (NDim - 1)) + 1;
            long copyStride = *(xDimAndDelta + (NDim - 1));
            --NDim; // NDim-1 will always be used and not NDim.
            long* count = stackalloc long[Math.Max((int)NDim, 1)];  // NOT initialized
            int C = 1; 
            for (; C < NDim; C++) count[C] = 0;

            // increment src and dest. pointers
            // note: assignmentLength corresponds to the size of the first dimension
            //       (it is always possible to bring a...b into the right order)
            pSrc += *(bsdIn - 1); // base offset: bsdIn[2] before the shift above
            pDest += bsdOut[2];
            long startIdx = start;
            *count = startIdx;
            C = 0;
            // Moves all three pointers to the slice numbered start, digit by digit.
            while (startIdx > 0) {
                if (C == NDim) break;
                count[C] = startIdx % (xDimAndDelta[C] + 1);
                startIdx /= (xDimAndDelta[C] + 1);
                pSrc += count[C] * *(xDimAndDelta + C);
                pDest += count[C] * stepsOut[C];
                pIndices += count[C] * stepsIndOut[C];
                ++C;
            }
            for (; C < NDim; ) 
                count[C++] = 0;
        Step_2:     // inner loop
            long qty = 0;
            long idx = 0;
            // Seeding with the first element avoids needing a float sentinel such as negative
            // infinity.
            var max = *(float*)(pSrc);
            for (; qty < assignmentLength; qty++)
            {
                var val = *(float*) (pSrc + qty * copyStride);
                // Any comparison with a float NaN is false, so val > max alone would pass over a
                // NaN. This explicit test is what makes NaN win, as soon as it appears.
                if (float.IsNaN(val))
                {
                    max = val;
                    idx = qty;
                    break;
                }

                // If the seed were NaN, no later > could replace it; the IsNaN test at qty 0
                // already returns it with index 0.
                if (val > max)
                {
                    max = val;
                    idx = qty;
                }
            }
            // copy it
            *(float*)pDest = max;
            *(long*) pIndices = idx;
            // increment @n-1 dims
            if (len-- == 0) goto Exit;
            // Odometer over the outer dimensions, with the post-decrement len test above.
            for (C = 0; C < NDim; C++)
            {
                if (count[C] < *(bsdIn + C))
                {
                    pSrc += *(xDimAndDelta + C);
                    pDest += stepsOut[C];
                    pIndices += stepsIndOut[C];
                    ++count[C];
                    goto Step_2; 
                }

                // Rewinds dimension C to index 0 for the source, output and index pointers.
                pSrc -= *(xDimAndDelta + C) * (*(bsdIn + C));
                pDest -= stepsOut[C] * (*(bsdIn + C));
                pIndices -= stepsIndOut[C] * (*(bsdIn + C));
                count[C] = 0;
            }
            // Back at the first slice after a full wrap; len ends the loop.
            goto Step_2;
        Exit: return;
        }
        #endregion
        #region non-Indices
        /// <summary>
        /// Float value-only reduction; same descriptors and walk as Strided64Indices, without the
        /// index buffer.
        /// </summary>
        unsafe public override void Strided64(byte* pSrc, byte* pDest,
                                              long start,
                                              long len,
                                              long* bsdIn, long* bsdOut) {
                                                  uint NDim = (uint)*bsdIn; bsdIn += 3;
                                                  long* xDimAndDelta = bsdIn + NDim;
                                                  long* stepsOut = (long*)(bsdOut + 3) + NDim;

                                                  // precalculated values
                                                  long assignmentLength = *(bsdIn + (NDim - 1)) + 1;
                                                  long copyStride = *(xDimAndDelta + (NDim - 1));
                                                  --NDim; // NDim-1 will always be used and not NDim.
                                                  long* count = stackalloc long[Math.Max((int)NDim, 1)];  // NOT initialized
                                                  int C = 1;
                                                  long startIdx = start;
                                                  *count = startIdx;
                                                  pSrc += *(bsdIn - 1); // base offset: bsdIn[2] before the shift above
                                                  pDest += bsdOut[2];

                                                  // advance offset to start position
                                                  C = 0;
                                                  // Positions pSrc and pDest on the slice numbered
                                                  // start.
                                                  while (startIdx > 0) {
                                                      if (C == NDim) break;
                                                      count[C] = startIdx % (xDimAndDelta[C] + 1);
                                                          startIdx /= (xDimAndDelta[C] + 1);
                                                      pSrc += count[C] * *(xDimAndDelta + C);
                                                          pDest += count[C] * stepsOut[C];
                                                          ++C;
                                                  }
                                                  for (; C < NDim; )
                                                      count[C++] = 0;
                                              Step_2:     // inner loop
                                                  long qty = assignmentLength;
                                                  float max, val;
                                                  byte* curSrc = pSrc;
                                                  // First element seeds max, matching the indexed
                                                  // kernel.
                                                  max = *(float*) curSrc;
                                                  for (; qty > 0; qty--) {
                                                      val = *(float*)curSrc;
                                                          // Needed because float comparisons with NaN are
                                                          // always false; without this test a NaN would never
                                                          // become the result.
                                                          if (float.IsNaN(val))
                                                          {
                                                              max = val;
                                                              break;
                                                          }
                                                          // Strict comparison, so -0 after 0 (which compare
                                                          // equal) leaves max as 0.
                                                          if (val > max) max = val;
                                                          curSrc += copyStride;
                                                  }
                                                  // copy it
                                                  *(float*)pDest = max;
                                                  // increment @n-1 dims
                                                  if (--len == 0) goto Exit;
                                                  // Pre-decrement len test above, then the odometer
                                                  // advances.
                                                  for (C = 0; C < NDim; C++)
                                                  {
                                                      if (count[C] < *(bsdIn + C))
                                                      {
                                                          pSrc += *(xDimAndDelta + C);
                                                          pDest += stepsOut[C];
                                                          ++count[C];
                                                          goto Step_2; 
                                                      }

                                                      // Returns both pointers to index 0 of dimension C
                                                      // before the carry.
                                                      pSrc -= *(xDimAndDelta + C) * (*(bsdIn + C));
                                                      pDest -= stepsOut[C] * (*(bsdIn + C));
                                                      count[C] = 0;
                                                  }
                                                  // Every counter wrapped; the walk starts over from
                                                  // the first slice.
                                                  goto Step_2;
                                              Exit:
                                                  return;
        }
        #endregion
        #endregion
    }

}
