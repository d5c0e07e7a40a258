/*
 * Sums strided arrays along one dimension into an output of the same element type, for uint,
 * short, ushort, sbyte and byte. Each class overrides Strided64 with the same walk. It reads the
 * dimension count, byte offset, shapes and strides from two descriptor buffers and turns a flat
 * start position into a multi-index over the outer dimensions. It then repeatedly sums one line of
 * elements, writes one result and steps an odometer that moves the source and destination pointers
 * together. A static Instance field holds one shared object per element type.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sum
{
    /// <summary>
    /// Reduces uint data by supplying the strided inner loop that the generic base type calls for
    /// this element type.
    /// </summary>
    internal class UInt32 : ReduceSameTypeBase<uint, ILNumerics.Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>, ILNumerics.RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>>
    {
        /// <summary>
        /// Writes len sums, beginning at output position start, so a caller can split the work into
        /// ranges. Each descriptor holds the dimension count at element 0 and a byte offset at
        /// element 2, then nd shapes stored as length minus one, then nd strides in bytes. The
        /// output descriptor is indexed with the input's nd, so it must have the same dimension
        /// count.
        /// </summary>
        public unsafe override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint nd = (uint)*bsdIn;
            long* shapeIn = bsdIn + 3;
            long* strideIn = bsdIn + 3 + nd;
            long* strideOut = bsdOut + 3 + nd;
            // The last dimension is the one summed: with a stored shape of 4, each sum adds 5
            // elements that are stepSrc bytes apart.
            long stepCount = shapeIn[nd - 1] + 1;
            long stepSrc = strideIn[nd - 1];

            // From here on, nd counts only the outer dimensions that the odometer walks.
            nd--;
            // The buffer gets at least one slot because idx[0] is written below even when the
            // input has a single dimension.
            long* idx = stackalloc long[Math.Max((int)nd, 1)];
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            long tmp = idx[0] = start;
            int i = 0;
            // Splits start into mixed-radix digits, lowest dimension first. Example: stored shapes
            // 2 and 3 (lengths 3 and 4) with start 7 give idx[0] = 7 % 3 = 1 and tmp = 2, then
            // idx[1] = 2 % 4 = 2 and tmp = 0. The pointers then sit 1*stride0 + 2*stride1 bytes
            // in, and the loop ends early once tmp reaches zero.
            for (; i < nd && tmp > 0; i++)
            {
                idx[i] = (tmp % (shapeIn[i] + 1));
                tmp /= shapeIn[i] + 1;

                pSrc += idx[i] * strideIn[i];
                pDest += idx[i] * strideOut[i];
            }
            // Sets the higher digits that the split did not reach to zero, so the odometer starts
            // from known values.
            for (; i < nd; i++) idx[i] = 0;

            while (true)
            {
                // curr walks the summed line while pSrc stays at the line's start, so the odometer
                // below can move pSrc by whole strides.
                long stepCounter = stepCount;
                uint sum = 0;
                byte* curr = pSrc;
                while (stepCounter-- > 0)
                {
                    // The cast back to uint keeps the low 32 bits, so in the default unchecked
                    // context a sum past uint.MaxValue wraps around.
                    sum = (uint)(sum + *(uint*)curr);
                    curr += stepSrc;
                }
                *(int*)pDest = (int)sum;
                // len counts the results still to write; the check comes before the odometer so
                // the pointers are never stepped past the last result.
                if (--len == 0) break;
                // Odometer step: the first dimension not yet at its last index advances by one
                // stride and the loop stops. A dimension already at its last index is rewound to
                // index 0, and the carry passes to the next dimension.
                for (int j = 0; j < nd; j++)
                {
                    if (idx[j] < shapeIn[j])
                    {
                        pSrc += strideIn[j];
                        pDest += strideOut[j];
                        idx[j]++;
                        break;
                    }
                    else
                    {
                        // The stored shape equals the last index, so stride times shape rewinds
                        // this dimension exactly to index 0.
                        pSrc -= strideIn[j] * shapeIn[j];
                        pDest -= strideOut[j] * shapeIn[j];
                        idx[j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// One shared object per type; Strided64 keeps all its state in locals and stack memory, so
        /// calls share nothing through it.
        /// </summary>
        internal static UInt32 Instance = new UInt32();
    }
    /// <summary>
    /// The same walk as UInt32, for short data.
    /// </summary>
    internal class Int16 : ReduceSameTypeBase<short, ILNumerics.Array<short>, ILNumerics.InArray<short>, ILNumerics.OutArray<short>, ILNumerics.RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>>
    {
        public unsafe override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint nd = (uint)*bsdIn;
            long* shapeIn = bsdIn + 3;
            long* strideIn = bsdIn + 3 + nd;
            long* strideOut = bsdOut + 3 + nd;
            long stepCount = shapeIn[nd - 1] + 1;
            long stepSrc = strideIn[nd - 1];

            nd--;
            long* idx = stackalloc long[Math.Max((int)nd, 1)];
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            long tmp = idx[0] = start;
            int i = 0;
            for (; i < nd && tmp > 0; i++)
            {
                idx[i] = (tmp % (shapeIn[i] + 1));
                tmp /= shapeIn[i] + 1;

                pSrc += idx[i] * strideIn[i];
                pDest += idx[i] * strideOut[i];
            }
            for (; i < nd; i++) idx[i] = 0;

            while (true)
            {
                long stepCounter = stepCount;
                short sum = 0;
                byte* curr = pSrc;
                while (stepCounter-- > 0)
                {
                    // The short operands are added as int and the cast keeps the low 16 bits, so
                    // 30000 + 10000 = 40000 is stored as -25536.
                    sum = (short)(sum + *(short*)curr);
                    curr += stepSrc;
                }
                *(short*)pDest = sum;
                if (--len == 0) break;
                for (int j = 0; j < nd; j++)
                {
                    // shapeIn[j] is the last valid index, so the comparison is less-than rather
                    // than against a length.
                    if (idx[j] < shapeIn[j])
                    {
                        pSrc += strideIn[j];
                        pDest += strideOut[j];
                        idx[j]++;
                        break;
                    }
                    else
                    {
                        pSrc -= strideIn[j] * shapeIn[j];
                        pDest -= strideOut[j] * shapeIn[j];
                        idx[j] = 0;
                    }
                }
            }
        }

        internal static Int16 Instance = new Int16();
    }
    /// <summary>
    /// The same walk, for ushort data.
    /// </summary>
    internal class UInt16 : ReduceSameTypeBase<ushort, ILNumerics.Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>, ILNumerics.RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>>
    {
        public unsafe override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint nd = (uint)*bsdIn;
            long* shapeIn = bsdIn + 3;
            long* strideIn = bsdIn + 3 + nd;
            long* strideOut = bsdOut + 3 + nd;
            long stepCount = shapeIn[nd - 1] + 1;
            long stepSrc = strideIn[nd - 1];

            nd--;
            long* idx = stackalloc long[Math.Max((int)nd, 1)];
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            long tmp = idx[0] = start;
            int i = 0;
            for (; i < nd && tmp > 0; i++)
            {
                idx[i] = (tmp % (shapeIn[i] + 1));
                tmp /= shapeIn[i] + 1;

                pSrc += idx[i] * strideIn[i];
                pDest += idx[i] * strideOut[i];
            }
            for (; i < nd; i++) idx[i] = 0;

            while (true)
            {
                long stepCounter = stepCount;
                ushort sum = 0;
                byte* curr = pSrc;
                while (stepCounter-- > 0)
                {
                    // The cast keeps 16 bits, so 65535 + 1 wraps to 0.
                    sum = (ushort)(sum + *(ushort*)curr);
                    curr += stepSrc;
                }
                *(ushort*)pDest = sum;
                if (--len == 0) break;
                for (int j = 0; j < nd; j++)
                {
                    if (idx[j] < shapeIn[j])
                    {
                        pSrc += strideIn[j];
                        pDest += strideOut[j];
                        idx[j]++;
                        break;
                    }
                    else
                    {
                        pSrc -= strideIn[j] * shapeIn[j];
                        pDest -= strideOut[j] * shapeIn[j];
                        idx[j] = 0;
                    }
                }
            }
        }

        internal static UInt16 Instance = new UInt16();
    }
    /// <summary>
    /// The same walk, for sbyte data.
    /// </summary>
    internal class SByte : ReduceSameTypeBase<sbyte, ILNumerics.Array<sbyte>, ILNumerics.InArray<sbyte>, ILNumerics.OutArray<sbyte>, ILNumerics.RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>>
    {
        public unsafe override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint nd = (uint)*bsdIn;
            long* shapeIn = bsdIn + 3;
            long* strideIn = bsdIn + 3 + nd;
            long* strideOut = bsdOut + 3 + nd;
            long stepCount = shapeIn[nd - 1] + 1;
            long stepSrc = strideIn[nd - 1];

            nd--;
            long* idx = stackalloc long[Math.Max((int)nd, 1)];
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            long tmp = idx[0] = start;
            int i = 0;
            for (; i < nd && tmp > 0; i++)
            {
                idx[i] = (tmp % (shapeIn[i] + 1));
                tmp /= shapeIn[i] + 1;

                pSrc += idx[i] * strideIn[i];
                pDest += idx[i] * strideOut[i];
            }
            for (; i < nd; i++) idx[i] = 0;

            while (true)
            {
                long stepCounter = stepCount;
                sbyte sum = 0;
                byte* curr = pSrc;
                while (stepCounter-- > 0)
                {
                    // The sbyte cast keeps 8 bits, so 100 + 100 = 200 is stored as -56.
                    sum = (sbyte)(sum + *(sbyte*)curr);
                    curr += stepSrc;
                }
                *(sbyte*)pDest = sum;
                if (--len == 0) break;
                for (int j = 0; j < nd; j++)
                {
                    if (idx[j] < shapeIn[j])
                    {
                        pSrc += strideIn[j];
                        pDest += strideOut[j];
                        idx[j]++;
                        break;
                    }
                    else
                    {
                        pSrc -= strideIn[j] * shapeIn[j];
                        pDest -= strideOut[j] * shapeIn[j];
                        idx[j] = 0;
                    }
                }
            }
        }

        internal static SByte Instance = new SByte();
    }
    /// <summary>
    /// The same walk, for byte data; the pointers are already byte*, so elements are read and
    /// written without a reinterpreting cast.
    /// </summary>
    internal class Byte : ReduceSameTypeBase<byte, ILNumerics.Array<byte>, ILNumerics.InArray<byte>, ILNumerics.OutArray<byte>, ILNumerics.RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>>
    {
        public unsafe override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint nd = (uint)*bsdIn;
            long* shapeIn = bsdIn + 3;
            long* strideIn = bsdIn + 3 + nd;
            long* strideOut = bsdOut + 3 + nd;
            long stepCount = shapeIn[nd - 1] + 1;
            long stepSrc = strideIn[nd - 1];

            nd--;
            long* idx = stackalloc long[Math.Max((int)nd, 1)];
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            long tmp = idx[0] = start;
            int i = 0;
            for (; i < nd && tmp > 0; i++)
            {
                idx[i] = (tmp % (shapeIn[i] + 1));
                tmp /= shapeIn[i] + 1;

                pSrc += idx[i] * strideIn[i];
                pDest += idx[i] * strideOut[i];
            }
            for (; i < nd; i++) idx[i] = 0;

            while (true)
            {
                long stepCounter = stepCount;
                byte sum = 0;
                byte* curr = pSrc;
                while (stepCounter-- > 0)
                {
                    // The byte cast keeps 8 bits, so 200 + 100 = 300 is stored as 44.
                    sum = (byte)(sum + *curr);
                    curr += stepSrc;
                }
                *pDest = sum;
                if (--len == 0) break;
                for (int j = 0; j < nd; j++)
                {
                    if (idx[j] < shapeIn[j])
                    {
                        pSrc += strideIn[j];
                        pDest += strideOut[j];
                        idx[j]++;
                        break;
                    }
                    else
                    {
                        pSrc -= strideIn[j] * shapeIn[j];
                        pDest -= strideOut[j] * shapeIn[j];
                        idx[j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// A single shared instance, used the same way as for the other element types.
        /// </summary>
        internal static Byte Instance = new Byte();
    }
}
