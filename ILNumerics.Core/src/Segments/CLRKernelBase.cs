/*
 * Serves as an abstract base for kernels: it keeps a list of (offset, size, type) entries, leaves
 * the run method and the parameter size to subclasses, and provides static saturating arithmetic
 * helpers. Each scalar helper (add_sat, sub_sat, mul_sat, pow_sat) exists for Byte, SByte, Int16,
 * UInt16, Int32, UInt32, Int64 and UInt64. It widens both operands to double, applies the
 * operation, maps NaN to 0, rounds half away from zero, and clamps to the target type's range
 * before casting back. Each Vector<T> overload runs the matching scalar overload lane by lane into
 * a stack buffer and builds the result vector from that buffer. The helpers share no state and
 * need no particular call order.
 */
using System;
using System.Collections.Generic;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.Segments
{
    /// <summary>
    /// Subclasses pass the offsets list through the protected constructor and must implement
    /// BaseRun and ParameterSize. The static helpers need no instance, so subclasses can call them
    /// unqualified and other code through the class name. C# overload resolution picks the helper
    /// by argument types: two Byte arguments select the Byte overload, but a Byte mixed with an int
    /// literal promotes to the Int32 overload, which clamps to the Int32 range instead.
    /// </summary>
    public abstract class CLRKernelBase
    {
        /// <summary>
        /// Protected, so only a subclass constructor can call it. The tuple element names (offset,
        /// size, type) are part of the parameter type and show up again on the Offsets property.
        /// </summary>
        protected CLRKernelBase(IList<(int offset, int size, Type type)> offsets)
        {
            // The list reference is stored as given, with no copy and no null check. Later changes
            // the caller makes to the same list are therefore visible through Offsets.
            Offsets = offsets;
        }

        /// <summary>
        /// Each entry is an (offset, size, type) triple. The setter is private, so only the
        /// constructor assigns the list.
        /// </summary>
        public IList<(int offset, int size, Type type)> Offsets { get; private set; }

        /// <summary>
        /// Has no body here; every concrete subclass supplies it. The parameter is typed object, so
        /// any value, boxed struct or null can be passed. Nothing in this class calls it.
        /// </summary>
        public abstract void BaseRun(object v);
        /// <summary>
        /// Read-only and abstract, so each subclass decides the value. This class neither reads it
        /// nor checks it against Offsets.
        /// </summary>
        public abstract int ParameterSize { get; }

        /// <summary>
        /// Saturating UInt32 addition. Example: 4000000000 + 500000000 gives 4.5e9 as a double,
        /// which is above UInt32.MaxValue, so the result is 4294967295. 7 + 8 stays 15.
        /// </summary>
        public static UInt32 add_sat(UInt32 a, UInt32 b)
        {
            // Widening to double first means the sum cannot wrap around the way unchecked UInt32
            // addition would. The comparisons below can then see the true size of the result.
            var r = (double)a + (double)b;
            // A NaN would make every comparison below false and the final cast meaningless, so it
            // is mapped to 0 before anything else.
            if (double.IsNaN(r)) return 0;
            // Rounds half away from zero, so 0.5 becomes 1 and -0.5 becomes -1. For sums of whole
            // numbers the value is already integral and this step leaves it unchanged.
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // Clamps the high side. Without this, casting a double above the range to UInt32 would
            // not give the saturated value.
            if (r > UInt32.MaxValue) return UInt32.MaxValue;
            // For UInt32 this is the check that turns a negative double into 0. An addition of two
            // unsigned values cannot go below zero, but the sub_sat overloads below depend on the
            // same check.
            if (r < UInt32.MinValue) return UInt32.MinValue;
            // Reached only when r is a whole number within 0..UInt32.MaxValue, so the cast is
            // exact.
            return (UInt32)r;
        }
        /// <summary>
        /// Lane-wise saturating UInt32 addition. Lane i of the result equals add_sat(a[i], b[i]).
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt32> add_sat(System.Numerics.Vector<UInt32> a, System.Numerics.Vector<UInt32> b)
        {
            // In an unsafe context, stackalloc assigned to var yields a UInt32 pointer, so ret[i]
            // below is raw pointer indexing without bounds checks. The buffer holds exactly
            // Vector<UInt32>.Count elements and is released when the method returns.
            var ret = stackalloc UInt32[System.Numerics.Vector<UInt32>.Count];
            int i = 0;
            // Unrolled by four. The condition allows a pass only while four lanes remain from i
            // onward. If Count is below 4, this loop is skipped and the tail loop handles every
            // lane.
            for (; i <= System.Numerics.Vector<UInt32>.Count - 4; i++)
            {
                // Three in-body increments plus the loop's own i++ advance i by four per pass.
                // Example with Count = 8: the first pass fills lanes 0 to 3, i becomes 4, the
                // second pass fills 4 to 7, i becomes 8, and the loop ends.
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            // Handles lanes left over after the unrolled passes. When Count is a multiple of four,
            // i already equals Count here and this loop runs zero times.
            for (; i < System.Numerics.Vector<UInt32>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            // The Span covers the whole stack buffer, and the Vector constructor reads Count
            // elements from it. This has to happen before returning, because the stack memory is
            // gone afterwards.
            return new System.Numerics.Vector<UInt32>(new Span<UInt32>(ret, System.Numerics.Vector<UInt32>.Count));
        }
        /// <summary>
        /// Saturating UInt64 power. Example: pow_sat(2, 64) gives 2^64, which reaches the clamp, so
        /// the result is UInt64.MaxValue. pow_sat(2, 63) gives 9223372036854775808. Math.Pow(0, 0)
        /// is 1, so pow_sat(0, 0) returns 1.
        /// </summary>
        public static UInt64 pow_sat(UInt64 a, UInt64 b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // Uses >= rather than >. In the comparison UInt64.MaxValue converts to the nearest
            // double, which is 2^64, one above the type's range. A result equal to that double
            // therefore also has to saturate instead of being cast.
            if (r >= UInt64.MaxValue) return UInt64.MaxValue;
            // Both operands are unsigned and Math.Pow of non-negative values is never negative, so
            // for this overload only the upper clamp can apply.
            if (r < UInt64.MinValue) return UInt64.MinValue;
            return (UInt64)r;
        }
        /// <summary>
        /// Lane-wise UInt64 power. With 16-byte vectors Count is 2, so the unrolled loop is skipped
        /// (0 &lt;= -2 is false) and the tail loop computes both lanes.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt64> pow_sat(System.Numerics.Vector<UInt64> a, System.Numerics.Vector<UInt64> b)
        {
            // The buffer is Count UInt64 values, which is the same byte size as one
            // Vector<UInt64>.
            var ret = stackalloc UInt64[System.Numerics.Vector<UInt64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt64>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt64>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt64>(new Span<UInt64>(ret, System.Numerics.Vector<UInt64>.Count));
        }
        /// <summary>
        /// Saturating Int64 power. Negative exponents produce fractions that the rounding step
        /// resolves: pow_sat(2, -1) is 0.5, which rounds to 1. pow_sat(3, -1) is about 0.333, which
        /// rounds to 0. pow_sat(0, -1) is +Infinity, which clamps to Int64.MaxValue.
        /// </summary>
        public static System.Int64 pow_sat(System.Int64 a, System.Int64 b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // (double)Int64.MaxValue is 2^63, one past the largest Int64, so >= is needed.
            // pow_sat(2, 63) lands exactly there and returns Int64.MaxValue.
            if (r >= System.Int64.MaxValue) return System.Int64.MaxValue;
            // -2^63 is exactly representable and equals Int64.MinValue. So pow_sat(-2, 63) is not
            // below it and the cast returns Int64.MinValue without clamping.
            if (r < System.Int64.MinValue) return System.Int64.MinValue;
            return (System.Int64)r;
        }
        /// <summary>
        /// Lane-wise Int64 power. Lane i of the result is pow_sat(a[i], b[i]), including that
        /// overload's rounding for negative exponents.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int64> pow_sat(System.Numerics.Vector<System.Int64> a, System.Numerics.Vector<System.Int64> b)
        {
            var ret = stackalloc System.Int64[System.Numerics.Vector<System.Int64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int64>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int64>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int64>(new Span<System.Int64>(ret, System.Numerics.Vector<System.Int64>.Count));
        }
        /// <summary>
        /// Saturating Byte power. pow_sat(3, 5) is 243 and fits. pow_sat(2, 8) is 256, which clamps
        /// to 255. pow_sat(0, 0) is 1.
        /// </summary>
        public static Byte pow_sat(Byte a, Byte b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // A plain > is enough here: Byte.MaxValue converts to the double 255.0 exactly, so
            // every in-range result passes.
            if (r > Byte.MaxValue) return Byte.MaxValue;
            if (r < Byte.MinValue) return Byte.MinValue;
            return (Byte)r;
        }
        /// <summary>
        /// Lane-wise Byte power. With 16-byte vectors Count is 16, so the unrolled loop makes four
        /// passes of four lanes and the tail loop does nothing.
        /// </summary>
        public static unsafe System.Numerics.Vector<Byte> pow_sat(System.Numerics.Vector<Byte> a, System.Numerics.Vector<Byte> b)
        {
            var ret = stackalloc Byte[System.Numerics.Vector<Byte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<Byte>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<Byte>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<Byte>(new Span<Byte>(ret, System.Numerics.Vector<Byte>.Count));
        }
        /// <summary>
        /// Saturating SByte power. pow_sat(-2, 7) is -128 and fits. pow_sat(2, 7) is 128, which
        /// clamps to 127. pow_sat(-3, 5) is -243, which clamps to -128. pow_sat(-2, -1) is -0.5,
        /// which rounds away from zero to -1.
        /// </summary>
        public static SByte pow_sat(SByte a, SByte b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // Catches both large powers and +Infinity from Math.Pow(0, negative exponent). For
            // example, pow_sat(0, -1) returns 127.
            if (r > SByte.MaxValue) return SByte.MaxValue;
            // Negative bases with odd exponents are the only way to get below the range here. Even
            // exponents give positive results.
            if (r < SByte.MinValue) return SByte.MinValue;
            return (SByte)r;
        }
        /// <summary>
        /// Lane-wise SByte power, one scalar call per lane. Each lane saturates independently, so
        /// one clamped lane does not affect its neighbours.
        /// </summary>
        public static unsafe System.Numerics.Vector<SByte> pow_sat(System.Numerics.Vector<SByte> a, System.Numerics.Vector<SByte> b)
        {
            var ret = stackalloc SByte[System.Numerics.Vector<SByte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<SByte>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<SByte>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<SByte>(new Span<SByte>(ret, System.Numerics.Vector<SByte>.Count));
        }
        /// <summary>
        /// Saturating UInt16 power. pow_sat(255, 2) is 65025 and fits. pow_sat(2, 16) is 65536,
        /// which clamps to 65535.
        /// </summary>
        public static UInt16 pow_sat(UInt16 a, UInt16 b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt16.MaxValue) return UInt16.MaxValue;
            if (r < UInt16.MinValue) return UInt16.MinValue;
            return (UInt16)r;
        }
        /// <summary>
        /// Lane-wise UInt16 power. With 16-byte vectors Count is 8, which takes two unrolled
        /// passes.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt16> pow_sat(System.Numerics.Vector<UInt16> a, System.Numerics.Vector<UInt16> b)
        {
            var ret = stackalloc UInt16[System.Numerics.Vector<UInt16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt16>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt16>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt16>(new Span<UInt16>(ret, System.Numerics.Vector<UInt16>.Count));
        }
        /// <summary>
        /// Saturating Int16 power. pow_sat(-2, 15) is -32768 and is returned as is. pow_sat(2, 15)
        /// is 32768, which clamps to 32767. pow_sat(-2, -2) is 0.25, which rounds to 0.
        /// </summary>
        public static System.Int16 pow_sat(System.Int16 a, System.Int16 b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // The double bound 32767.0 is exact, so > keeps 32767 itself in range and only larger
            // values saturate.
            if (r > System.Int16.MaxValue) return System.Int16.MaxValue;
            if (r < System.Int16.MinValue) return System.Int16.MinValue;
            return (System.Int16)r;
        }
        /// <summary>
        /// Lane-wise Int16 power. The stack buffer is Count Int16 values, built into the result
        /// after all lanes are filled.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int16> pow_sat(System.Numerics.Vector<System.Int16> a, System.Numerics.Vector<System.Int16> b)
        {
            var ret = stackalloc System.Int16[System.Numerics.Vector<System.Int16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int16>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int16>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int16>(new Span<System.Int16>(ret, System.Numerics.Vector<System.Int16>.Count));
        }
        /// <summary>
        /// Saturating UInt32 power. pow_sat(2, 31) is 2147483648 and fits. pow_sat(2, 32) is
        /// 4294967296, which clamps to 4294967295. pow_sat(1, b) is 1 for any b.
        /// </summary>
        public static UInt32 pow_sat(UInt32 a, UInt32 b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt32.MaxValue) return UInt32.MaxValue;
            if (r < UInt32.MinValue) return UInt32.MinValue;
            return (UInt32)r;
        }
        /// <summary>
        /// Lane-wise UInt32 power. With 16-byte vectors Count is 4, so one unrolled pass covers
        /// every lane and the tail loop starts at i = 4 and ends at once.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt32> pow_sat(System.Numerics.Vector<UInt32> a, System.Numerics.Vector<UInt32> b)
        {
            var ret = stackalloc UInt32[System.Numerics.Vector<UInt32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt32>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt32>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt32>(new Span<UInt32>(ret, System.Numerics.Vector<UInt32>.Count));
        }
        /// <summary>
        /// Saturating Int32 power. pow_sat(2, 31) is 2147483648, which clamps to Int32.MaxValue.
        /// pow_sat(-2, 31) is -2147483648, exactly Int32.MinValue, so it is returned unclamped.
        /// pow_sat(-1, 3) is -1.
        /// </summary>
        public static System.Int32 pow_sat(System.Int32 a, System.Int32 b)
        {
            var r = System.Math.Pow((double)a, (double)b);
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // Int32 bounds convert to double exactly, so a strict > is correct here, unlike the >=
            // used in the 64-bit overloads.
            if (r > System.Int32.MaxValue) return System.Int32.MaxValue;
            if (r < System.Int32.MinValue) return System.Int32.MinValue;
            return (System.Int32)r;
        }
        /// <summary>
        /// Lane-wise Int32 power, applying the scalar overload to each pair a[i], b[i].
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int32> pow_sat(System.Numerics.Vector<System.Int32> a, System.Numerics.Vector<System.Int32> b)
        {
            var ret = stackalloc System.Int32[System.Numerics.Vector<System.Int32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int32>.Count - 4; i++)
            {
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]); i++;
                ret[i] = pow_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int32>.Count; i++)
            {
                ret[i] = pow_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int32>(new Span<System.Int32>(ret, System.Numerics.Vector<System.Int32>.Count));
        }
        /// <summary>
        /// Saturating UInt64 multiplication. 4294967296 * 4294967296 is 2^64, which saturates to
        /// UInt64.MaxValue. 3 * 5 stays 15.
        /// </summary>
        public static UInt64 mul_sat(UInt64 a, UInt64 b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // Same >= rule as the other UInt64 helpers: the double form of UInt64.MaxValue is
            // 2^64. A product rounded to that value must not reach the cast.
            if (r >= UInt64.MaxValue) return UInt64.MaxValue;
            if (r < UInt64.MinValue) return UInt64.MinValue;
            return (UInt64)r;
        }
        /// <summary>
        /// Lane-wise UInt64 multiplication. Lanes are computed in index order, but no lane depends
        /// on another.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt64> mul_sat(System.Numerics.Vector<UInt64> a, System.Numerics.Vector<UInt64> b)
        {
            var ret = stackalloc UInt64[System.Numerics.Vector<UInt64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt64>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt64>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt64>(new Span<UInt64>(ret, System.Numerics.Vector<UInt64>.Count));
        }
        /// <summary>
        /// Saturating Int64 multiplication. 2^62 * 2 is 2^63, which saturates to Int64.MaxValue.
        /// -2^62 * 2 is -2^63, exactly Int64.MinValue, so it passes unclamped.
        /// </summary>
        public static System.Int64 mul_sat(System.Int64 a, System.Int64 b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // 2^63 is the double that Int64.MaxValue converts to and lies outside the range, so
            // equality must also saturate.
            if (r >= System.Int64.MaxValue) return System.Int64.MaxValue;
            if (r < System.Int64.MinValue) return System.Int64.MinValue;
            return (System.Int64)r;
        }
        /// <summary>
        /// Lane-wise Int64 multiplication into a Count-element stack buffer of Int64.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int64> mul_sat(System.Numerics.Vector<System.Int64> a, System.Numerics.Vector<System.Int64> b)
        {
            var ret = stackalloc System.Int64[System.Numerics.Vector<System.Int64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int64>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int64>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int64>(new Span<System.Int64>(ret, System.Numerics.Vector<System.Int64>.Count));
        }
        /// <summary>
        /// Saturating Byte multiplication. 15 * 17 is 255 and fits. 16 * 16 is 256, which clamps to
        /// 255. Any product with 0 is 0.
        /// </summary>
        public static Byte mul_sat(Byte a, Byte b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > Byte.MaxValue) return Byte.MaxValue;
            if (r < Byte.MinValue) return Byte.MinValue;
            return (Byte)r;
        }
        /// <summary>
        /// Lane-wise Byte multiplication. Lane i is mul_sat(a[i], b[i]), so 16 and 16 in one lane
        /// give 255 there.
        /// </summary>
        public static unsafe System.Numerics.Vector<Byte> mul_sat(System.Numerics.Vector<Byte> a, System.Numerics.Vector<Byte> b)
        {
            var ret = stackalloc Byte[System.Numerics.Vector<Byte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<Byte>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<Byte>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<Byte>(new Span<Byte>(ret, System.Numerics.Vector<Byte>.Count));
        }
        /// <summary>
        /// Saturating SByte multiplication. -128 * -1 is 128, which clamps to 127. -128 * 2 is
        /// -256, which clamps to -128. 11 * 11 is 121 and fits.
        /// </summary>
        public static SByte mul_sat(SByte a, SByte b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > SByte.MaxValue) return SByte.MaxValue;
            if (r < SByte.MinValue) return SByte.MinValue;
            return (SByte)r;
        }
        /// <summary>
        /// Lane-wise SByte multiplication. Each lane is clamped to -128..127 on its own.
        /// </summary>
        public static unsafe System.Numerics.Vector<SByte> mul_sat(System.Numerics.Vector<SByte> a, System.Numerics.Vector<SByte> b)
        {
            var ret = stackalloc SByte[System.Numerics.Vector<SByte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<SByte>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<SByte>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<SByte>(new Span<SByte>(ret, System.Numerics.Vector<SByte>.Count));
        }
        /// <summary>
        /// Saturating UInt16 multiplication. 255 * 257 is 65535 and fits exactly. 256 * 256 is
        /// 65536, which clamps to 65535.
        /// </summary>
        public static UInt16 mul_sat(UInt16 a, UInt16 b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt16.MaxValue) return UInt16.MaxValue;
            if (r < UInt16.MinValue) return UInt16.MinValue;
            return (UInt16)r;
        }
        /// <summary>
        /// Lane-wise UInt16 multiplication, unrolled by four with a tail loop for any remaining
        /// lanes.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt16> mul_sat(System.Numerics.Vector<UInt16> a, System.Numerics.Vector<UInt16> b)
        {
            var ret = stackalloc UInt16[System.Numerics.Vector<UInt16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt16>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt16>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt16>(new Span<UInt16>(ret, System.Numerics.Vector<UInt16>.Count));
        }
        /// <summary>
        /// Saturating Int16 multiplication. -32768 * -1 is 32768, which clamps to 32767. 200 * -200
        /// is -40000, which clamps to -32768.
        /// </summary>
        public static System.Int16 mul_sat(System.Int16 a, System.Int16 b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > System.Int16.MaxValue) return System.Int16.MaxValue;
            if (r < System.Int16.MinValue) return System.Int16.MinValue;
            return (System.Int16)r;
        }
        /// <summary>
        /// Lane-wise Int16 multiplication. The stack buffer lives only until the method returns,
        /// after the result vector has been built.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int16> mul_sat(System.Numerics.Vector<System.Int16> a, System.Numerics.Vector<System.Int16> b)
        {
            var ret = stackalloc System.Int16[System.Numerics.Vector<System.Int16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int16>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int16>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int16>(new Span<System.Int16>(ret, System.Numerics.Vector<System.Int16>.Count));
        }
        /// <summary>
        /// Saturating UInt32 multiplication. 65536 * 65536 is 4294967296, which clamps to
        /// 4294967295. 65535 * 65537 is 4294967295 and fits exactly.
        /// </summary>
        public static UInt32 mul_sat(UInt32 a, UInt32 b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt32.MaxValue) return UInt32.MaxValue;
            if (r < UInt32.MinValue) return UInt32.MinValue;
            return (UInt32)r;
        }
        /// <summary>
        /// Lane-wise UInt32 multiplication, computed through the scalar overload for each lane.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt32> mul_sat(System.Numerics.Vector<UInt32> a, System.Numerics.Vector<UInt32> b)
        {
            var ret = stackalloc UInt32[System.Numerics.Vector<UInt32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt32>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt32>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt32>(new Span<UInt32>(ret, System.Numerics.Vector<UInt32>.Count));
        }
        /// <summary>
        /// Saturating Int32 multiplication. Int32.MinValue * -1 is 2147483648, which clamps to
        /// Int32.MaxValue. 50000 * -50000 is -2.5e9, which clamps to Int32.MinValue.
        /// </summary>
        public static System.Int32 mul_sat(System.Int32 a, System.Int32 b)
        {
            var r = (double)a * (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > System.Int32.MaxValue) return System.Int32.MaxValue;
            if (r < System.Int32.MinValue) return System.Int32.MinValue;
            return (System.Int32)r;
        }
        /// <summary>
        /// Lane-wise Int32 multiplication. With 32-byte vectors Count is 8, which takes two
        /// unrolled passes.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int32> mul_sat(System.Numerics.Vector<System.Int32> a, System.Numerics.Vector<System.Int32> b)
        {
            var ret = stackalloc System.Int32[System.Numerics.Vector<System.Int32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int32>.Count - 4; i++)
            {
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]); i++;
                ret[i] = mul_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int32>.Count; i++)
            {
                ret[i] = mul_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int32>(new Span<System.Int32>(ret, System.Numerics.Vector<System.Int32>.Count));
        }
        /// <summary>
        /// Saturating UInt64 subtraction. 5 - 7 gives -2 as a double, which fails the lower bound
        /// and returns 0. 7 - 5 is 2.
        /// </summary>
        public static UInt64 sub_sat(UInt64 a, UInt64 b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r >= UInt64.MaxValue) return UInt64.MaxValue;
            // For unsigned types this is where a negative difference becomes 0. Without it,
            // casting a negative double to UInt64 would not give a saturated value.
            if (r < UInt64.MinValue) return UInt64.MinValue;
            return (UInt64)r;
        }
        /// <summary>
        /// Lane-wise UInt64 subtraction. Any lane where b[i] exceeds a[i] becomes 0.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt64> sub_sat(System.Numerics.Vector<UInt64> a, System.Numerics.Vector<UInt64> b)
        {
            var ret = stackalloc UInt64[System.Numerics.Vector<UInt64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt64>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt64>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt64>(new Span<UInt64>(ret, System.Numerics.Vector<UInt64>.Count));
        }
        /// <summary>
        /// Saturating Int64 subtraction. Int64.MaxValue - (-1) comes out at 2^63 as a double and
        /// saturates to Int64.MaxValue. Int64.MinValue - 1 rounds to -2^63 in double, which is not
        /// below the bound, so the cast returns Int64.MinValue.
        /// </summary>
        public static System.Int64 sub_sat(System.Int64 a, System.Int64 b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r >= System.Int64.MaxValue) return System.Int64.MaxValue;
            if (r < System.Int64.MinValue) return System.Int64.MinValue;
            return (System.Int64)r;
        }
        /// <summary>
        /// Lane-wise Int64 subtraction, each lane through the scalar overload above.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int64> sub_sat(System.Numerics.Vector<System.Int64> a, System.Numerics.Vector<System.Int64> b)
        {
            var ret = stackalloc System.Int64[System.Numerics.Vector<System.Int64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int64>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int64>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int64>(new Span<System.Int64>(ret, System.Numerics.Vector<System.Int64>.Count));
        }
        /// <summary>
        /// Saturating Byte subtraction. 10 - 20 is -10, which clamps to 0. 200 - 55 is 145. The
        /// upper clamp can never trigger for a difference of two Byte values.
        /// </summary>
        public static Byte sub_sat(Byte a, Byte b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > Byte.MaxValue) return Byte.MaxValue;
            // This check gives the subtraction its floor at 0.
            if (r < Byte.MinValue) return Byte.MinValue;
            return (Byte)r;
        }
        /// <summary>
        /// Lane-wise Byte subtraction. Lanes whose difference would be negative become 0.
        /// </summary>
        public static unsafe System.Numerics.Vector<Byte> sub_sat(System.Numerics.Vector<Byte> a, System.Numerics.Vector<Byte> b)
        {
            var ret = stackalloc Byte[System.Numerics.Vector<Byte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<Byte>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<Byte>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<Byte>(new Span<Byte>(ret, System.Numerics.Vector<Byte>.Count));
        }
        /// <summary>
        /// Saturating SByte subtraction. -100 - 100 is -200, which clamps to -128. 100 - (-100) is
        /// 200, which clamps to 127. 0 - (-128) is 128, which clamps to 127.
        /// </summary>
        public static SByte sub_sat(SByte a, SByte b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > SByte.MaxValue) return SByte.MaxValue;
            if (r < SByte.MinValue) return SByte.MinValue;
            return (SByte)r;
        }
        /// <summary>
        /// Lane-wise SByte subtraction, clamping each lane to -128..127.
        /// </summary>
        public static unsafe System.Numerics.Vector<SByte> sub_sat(System.Numerics.Vector<SByte> a, System.Numerics.Vector<SByte> b)
        {
            var ret = stackalloc SByte[System.Numerics.Vector<SByte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<SByte>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<SByte>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<SByte>(new Span<SByte>(ret, System.Numerics.Vector<SByte>.Count));
        }
        /// <summary>
        /// Saturating UInt16 subtraction. 0 - 1 is -1, which clamps to 0. 65535 - 1 is 65534.
        /// </summary>
        public static UInt16 sub_sat(UInt16 a, UInt16 b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt16.MaxValue) return UInt16.MaxValue;
            if (r < UInt16.MinValue) return UInt16.MinValue;
            return (UInt16)r;
        }
        /// <summary>
        /// Lane-wise UInt16 subtraction. The result vector is built from the filled stack buffer
        /// through a Span of Count elements.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt16> sub_sat(System.Numerics.Vector<UInt16> a, System.Numerics.Vector<UInt16> b)
        {
            var ret = stackalloc UInt16[System.Numerics.Vector<UInt16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt16>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt16>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt16>(new Span<UInt16>(ret, System.Numerics.Vector<UInt16>.Count));
        }
        /// <summary>
        /// Saturating Int16 subtraction. 32767 - (-1) is 32768, which clamps to 32767. -32768 - 1
        /// is -32769, which clamps to -32768.
        /// </summary>
        public static System.Int16 sub_sat(System.Int16 a, System.Int16 b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > System.Int16.MaxValue) return System.Int16.MaxValue;
            if (r < System.Int16.MinValue) return System.Int16.MinValue;
            return (System.Int16)r;
        }
        /// <summary>
        /// Lane-wise Int16 subtraction with the same four-lane unrolling and tail loop as the other
        /// Vector overloads.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int16> sub_sat(System.Numerics.Vector<System.Int16> a, System.Numerics.Vector<System.Int16> b)
        {
            var ret = stackalloc System.Int16[System.Numerics.Vector<System.Int16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int16>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int16>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int16>(new Span<System.Int16>(ret, System.Numerics.Vector<System.Int16>.Count));
        }
        /// <summary>
        /// Saturating UInt32 subtraction. 1 - 2 is -1, which clamps to 0. 4294967295 - 0 stays
        /// 4294967295.
        /// </summary>
        public static UInt32 sub_sat(UInt32 a, UInt32 b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt32.MaxValue) return UInt32.MaxValue;
            if (r < UInt32.MinValue) return UInt32.MinValue;
            return (UInt32)r;
        }
        /// <summary>
        /// Lane-wise UInt32 subtraction. Lanes with b[i] greater than a[i] come out as 0.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt32> sub_sat(System.Numerics.Vector<UInt32> a, System.Numerics.Vector<UInt32> b)
        {
            var ret = stackalloc UInt32[System.Numerics.Vector<UInt32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt32>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt32>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt32>(new Span<UInt32>(ret, System.Numerics.Vector<UInt32>.Count));
        }
        /// <summary>
        /// Saturating Int32 subtraction. Int32.MinValue - 1 is -2147483649, which clamps to
        /// Int32.MinValue. 2147483647 - (-10) clamps to Int32.MaxValue.
        /// </summary>
        public static System.Int32 sub_sat(System.Int32 a, System.Int32 b)
        {
            var r = (double)a - (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > System.Int32.MaxValue) return System.Int32.MaxValue;
            if (r < System.Int32.MinValue) return System.Int32.MinValue;
            return (System.Int32)r;
        }
        /// <summary>
        /// Lane-wise Int32 subtraction, one scalar sub_sat call per lane.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int32> sub_sat(System.Numerics.Vector<System.Int32> a, System.Numerics.Vector<System.Int32> b)
        {
            var ret = stackalloc System.Int32[System.Numerics.Vector<System.Int32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int32>.Count - 4; i++)
            {
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]); i++;
                ret[i] = sub_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int32>.Count; i++)
            {
                ret[i] = sub_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int32>(new Span<System.Int32>(ret, System.Numerics.Vector<System.Int32>.Count));
        }
        /// <summary>
        /// Saturating UInt64 addition. UInt64.MaxValue + 1 becomes 2^64 in double and returns
        /// UInt64.MaxValue through the &gt;= check. 1 + 2 is 3.
        /// </summary>
        public static UInt64 add_sat(UInt64 a, UInt64 b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r >= UInt64.MaxValue) return UInt64.MaxValue;
            if (r < UInt64.MinValue) return UInt64.MinValue;
            return (UInt64)r;
        }
        /// <summary>
        /// Lane-wise UInt64 addition. It has the same shape as the UInt32 add_sat overload at the
        /// top, with a buffer of UInt64.
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt64> add_sat(System.Numerics.Vector<UInt64> a, System.Numerics.Vector<UInt64> b)
        {
            var ret = stackalloc UInt64[System.Numerics.Vector<UInt64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt64>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt64>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt64>(new Span<UInt64>(ret, System.Numerics.Vector<UInt64>.Count));
        }
        /// <summary>
        /// Saturating Int64 addition. Int64.MaxValue + 1 becomes 2^63 in double and saturates to
        /// Int64.MaxValue. Adding two large negative values such as -2^62 and -2^63 gives -1.5 *
        /// 2^63, which clamps to Int64.MinValue.
        /// </summary>
        public static System.Int64 add_sat(System.Int64 a, System.Int64 b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            // Equality with 2^63, the double form of Int64.MaxValue, must saturate, because that
            // value lies one past the range.
            if (r >= System.Int64.MaxValue) return System.Int64.MaxValue;
            if (r < System.Int64.MinValue) return System.Int64.MinValue;
            return (System.Int64)r;
        }
        /// <summary>
        /// Lane-wise Int64 addition. With 16-byte vectors only the tail loop runs, once for each of
        /// the 2 lanes.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int64> add_sat(System.Numerics.Vector<System.Int64> a, System.Numerics.Vector<System.Int64> b)
        {
            var ret = stackalloc System.Int64[System.Numerics.Vector<System.Int64>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int64>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int64>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int64>(new Span<System.Int64>(ret, System.Numerics.Vector<System.Int64>.Count));
        }
        /// <summary>
        /// Saturating Byte addition. 200 + 100 is 300, which clamps to 255. 100 + 155 is 255 and
        /// fits. The lower clamp cannot trigger for a sum of two Byte values.
        /// </summary>
        public static Byte add_sat(Byte a, Byte b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > Byte.MaxValue) return Byte.MaxValue;
            if (r < Byte.MinValue) return Byte.MinValue;
            return (Byte)r;
        }
        /// <summary>
        /// Lane-wise Byte addition. Each lane caps at 255 instead of wrapping.
        /// </summary>
        public static unsafe System.Numerics.Vector<Byte> add_sat(System.Numerics.Vector<Byte> a, System.Numerics.Vector<Byte> b)
        {
            var ret = stackalloc Byte[System.Numerics.Vector<Byte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<Byte>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<Byte>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<Byte>(new Span<Byte>(ret, System.Numerics.Vector<Byte>.Count));
        }
        /// <summary>
        /// Saturating SByte addition. 100 + 100 is 200, which clamps to 127. -100 + -100 is -200,
        /// which clamps to -128. 100 + -100 is 0.
        /// </summary>
        public static SByte add_sat(SByte a, SByte b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > SByte.MaxValue) return SByte.MaxValue;
            if (r < SByte.MinValue) return SByte.MinValue;
            return (SByte)r;
        }
        /// <summary>
        /// Lane-wise SByte addition into a Count-element stack buffer of SByte.
        /// </summary>
        public static unsafe System.Numerics.Vector<SByte> add_sat(System.Numerics.Vector<SByte> a, System.Numerics.Vector<SByte> b)
        {
            var ret = stackalloc SByte[System.Numerics.Vector<SByte>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<SByte>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<SByte>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<SByte>(new Span<SByte>(ret, System.Numerics.Vector<SByte>.Count));
        }
        /// <summary>
        /// Saturating UInt16 addition. 60000 + 10000 is 70000, which clamps to 65535. 30000 + 35535
        /// is 65535 and fits.
        /// </summary>
        public static UInt16 add_sat(UInt16 a, UInt16 b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > UInt16.MaxValue) return UInt16.MaxValue;
            if (r < UInt16.MinValue) return UInt16.MinValue;
            return (UInt16)r;
        }
        /// <summary>
        /// Lane-wise UInt16 addition, lane i being add_sat(a[i], b[i]).
        /// </summary>
        public static unsafe System.Numerics.Vector<UInt16> add_sat(System.Numerics.Vector<UInt16> a, System.Numerics.Vector<UInt16> b)
        {
            var ret = stackalloc UInt16[System.Numerics.Vector<UInt16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<UInt16>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<UInt16>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<UInt16>(new Span<UInt16>(ret, System.Numerics.Vector<UInt16>.Count));
        }
        /// <summary>
        /// Saturating Int16 addition. 30000 + 30000 is 60000, which clamps to 32767. -30000 +
        /// -30000 is -60000, which clamps to -32768.
        /// </summary>
        public static System.Int16 add_sat(System.Int16 a, System.Int16 b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > System.Int16.MaxValue) return System.Int16.MaxValue;
            if (r < System.Int16.MinValue) return System.Int16.MinValue;
            return (System.Int16)r;
        }
        /// <summary>
        /// Lane-wise Int16 addition. Lanes saturate independently of each other.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int16> add_sat(System.Numerics.Vector<System.Int16> a, System.Numerics.Vector<System.Int16> b)
        {
            var ret = stackalloc System.Int16[System.Numerics.Vector<System.Int16>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int16>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int16>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int16>(new Span<System.Int16>(ret, System.Numerics.Vector<System.Int16>.Count));
        }
        /// <summary>
        /// Saturating Int32 addition. 2000000000 + 2000000000 is 4e9, which clamps to 2147483647.
        /// -2000000000 + -2000000000 clamps to -2147483648.
        /// </summary>
        public static System.Int32 add_sat(System.Int32 a, System.Int32 b)
        {
            var r = (double)a + (double)b;
            if (double.IsNaN(r)) return 0;
            r = System.Math.Round(r, MidpointRounding.AwayFromZero);
            if (r > System.Int32.MaxValue) return System.Int32.MaxValue;
            if (r < System.Int32.MinValue) return System.Int32.MinValue;
            return (System.Int32)r;
        }
        /// <summary>
        /// Lane-wise Int32 addition. With 16-byte vectors Count is 4, so a single unrolled pass
        /// fills the whole buffer.
        /// </summary>
        public static unsafe System.Numerics.Vector<System.Int32> add_sat(System.Numerics.Vector<System.Int32> a, System.Numerics.Vector<System.Int32> b)
        {
            var ret = stackalloc System.Int32[System.Numerics.Vector<System.Int32>.Count];
            int i = 0;
            for (; i <= System.Numerics.Vector<System.Int32>.Count - 4; i++)
            {
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]); i++;
                ret[i] = add_sat(a[i], b[i]);
            }
            for (; i < System.Numerics.Vector<System.Int32>.Count; i++)
            {
                ret[i] = add_sat(a[i], b[i]);
            }
            return new System.Numerics.Vector<System.Int32>(new Span<System.Int32>(ret, System.Numerics.Vector<System.Int32>.Count));
        }
        /// <summary>
        /// A nested delegate type with no parameters and no return value, visible only within its
        /// assembly. Nothing in this class creates or invokes one.
        /// </summary>
        internal delegate void SimpleRunDef();
    }
}
