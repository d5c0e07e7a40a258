using System;
using System.Globalization;
using System.Linq;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin
{
    /// <summary>
    /// The numpy-style functions behind ILNumerics.numpy and the numpy extension methods. They run the kernels of
    /// 006 (InnerLoops.&lt;Operation&gt;.&lt;Type&gt;). Axes are numpy's: null means all dimensions (all elements),
    /// negative axes count from the end; keepdims false removes the reduced dimensions (a size keeps at least
    /// two dimensions, see <see cref="Settings.MinNumberOfArrayDimensions"/>).
    /// </summary>
    public static partial class numpyInternal
    {
        // all, any: the truth (an element is true if it is not zero) of all or any elements along the axes.
        public static RetLogical all<IndT>(BaseArray<ulong> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<long> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<uint> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<int> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<ushort> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<short> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<byte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<sbyte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<fcomplex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<complex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<float> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);
        public static RetLogical all<IndT>(BaseArray<double> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(true, a, axes, keepdims);

        public static RetLogical any<IndT>(BaseArray<ulong> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<long> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<uint> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<int> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<ushort> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<short> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<byte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<sbyte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<fcomplex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<complex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<float> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);
        public static RetLogical any<IndT>(BaseArray<double> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => test(false, a, axes, keepdims);

        // sum, prod: along an axis of length 0 they give 0 and 1. mean: the mean of integers is double.
        public static RetArray<ulong> sum<IndT>(BaseArray<ulong> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<long> sum<IndT>(BaseArray<long> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<uint> sum<IndT>(BaseArray<uint> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<int> sum<IndT>(BaseArray<int> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<ushort> sum<IndT>(BaseArray<ushort> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<short> sum<IndT>(BaseArray<short> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<byte> sum<IndT>(BaseArray<byte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<sbyte> sum<IndT>(BaseArray<sbyte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<fcomplex> sum<IndT>(BaseArray<fcomplex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<complex> sum<IndT>(BaseArray<complex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<float> sum<IndT>(BaseArray<float> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);
        public static RetArray<double> sum<IndT>(BaseArray<double> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Sum", a, axes, keepdims);

        public static RetArray<ulong> prod<IndT>(BaseArray<ulong> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<long> prod<IndT>(BaseArray<long> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<uint> prod<IndT>(BaseArray<uint> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<int> prod<IndT>(BaseArray<int> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<ushort> prod<IndT>(BaseArray<ushort> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<short> prod<IndT>(BaseArray<short> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<byte> prod<IndT>(BaseArray<byte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<sbyte> prod<IndT>(BaseArray<sbyte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<fcomplex> prod<IndT>(BaseArray<fcomplex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<complex> prod<IndT>(BaseArray<complex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<float> prod<IndT>(BaseArray<float> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);
        public static RetArray<double> prod<IndT>(BaseArray<double> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => reduce("Prod", a, axes, keepdims);

        /// <summary>
        /// Integers are converted to double before summing, so the sum cannot wrap in the integer
        /// type and the division does not truncate.
        /// </summary>
        public static RetArray<double> mean<IndT>(BaseArray<ulong> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<ulong, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<long> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<long, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<uint> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<uint, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<int> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<int, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<ushort> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<ushort, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<short> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<short, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<byte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<byte, double>(a), axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<sbyte> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(MathInternal.convert<sbyte, double>(a), axes, keepdims);
        public static RetArray<fcomplex> mean<IndT>(BaseArray<fcomplex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(a, axes, keepdims);
        public static RetArray<complex> mean<IndT>(BaseArray<complex> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(a, axes, keepdims);
        public static RetArray<float> mean<IndT>(BaseArray<float> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(a, axes, keepdims);
        public static RetArray<double> mean<IndT>(BaseArray<double> a, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible => meanOf(a, axes, keepdims);

        // cumsum, cumprod: along the axis, or over all elements (in column major order) for a null axis.
        public static RetArray<ulong> cumsum<IndT>(BaseArray<ulong> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<long> cumsum<IndT>(BaseArray<long> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<uint> cumsum<IndT>(BaseArray<uint> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<int> cumsum<IndT>(BaseArray<int> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<ushort> cumsum<IndT>(BaseArray<ushort> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<short> cumsum<IndT>(BaseArray<short> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<byte> cumsum<IndT>(BaseArray<byte> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<sbyte> cumsum<IndT>(BaseArray<sbyte> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<fcomplex> cumsum<IndT>(BaseArray<fcomplex> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<complex> cumsum<IndT>(BaseArray<complex> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<float> cumsum<IndT>(BaseArray<float> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);
        public static RetArray<double> cumsum<IndT>(BaseArray<double> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumsum", a, axis);

        public static RetArray<ulong> cumprod<IndT>(BaseArray<ulong> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<long> cumprod<IndT>(BaseArray<long> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<uint> cumprod<IndT>(BaseArray<uint> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<int> cumprod<IndT>(BaseArray<int> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<ushort> cumprod<IndT>(BaseArray<ushort> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<short> cumprod<IndT>(BaseArray<short> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<byte> cumprod<IndT>(BaseArray<byte> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<sbyte> cumprod<IndT>(BaseArray<sbyte> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<fcomplex> cumprod<IndT>(BaseArray<fcomplex> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<complex> cumprod<IndT>(BaseArray<complex> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<float> cumprod<IndT>(BaseArray<float> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);
        public static RetArray<double> cumprod<IndT>(BaseArray<double> a, IndT? axis = null) where IndT : struct, IConvertible => cumulate("Cumprod", a, axis);

        // max, min: the largest (smallest) elements along dim, a NaN among them is the result; I receives their
        // positions along dim. An empty dimension has none: it throws.
        public static RetArray<double> max(BaseArray<double> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(true, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<float> max(BaseArray<float> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(true, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<complex> max(BaseArray<complex> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(true, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<fcomplex> max(BaseArray<fcomplex> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(true, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<double> min(BaseArray<double> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(false, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<float> min(BaseArray<float> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(false, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<complex> min(BaseArray<complex> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(false, false, a, I, axis(a.S, dim), keepdim);
        public static RetArray<fcomplex> min(BaseArray<fcomplex> a, OutArray<long> I = null, int dim = -1, bool keepdim = true) => MathInternal.extreme(false, false, a, I, axis(a.S, dim), keepdim);

        /// <summary>Writes values (repeated as needed; null: zeros) to the elements of A at the sequential (column major)
        /// indices. mode: Raise throws for an index outside A (negative ones count from the end), Wrap wraps it around,
        /// Clip moves it to the first or last element. All indices are checked before anything is written.</summary>
        public static void put<T1, LocalT, InT, OutT, RetT, StorageT, IndT>(Mutable<T1, LocalT, InT, OutT, RetT, StorageT> A, BaseArray<IndT> indices, InArray<T1> values, PutModes mode = PutModes.Raise)
            where T1 : struct
            where LocalT : Mutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T1, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T1, LocalT, InT, OutT, RetT, StorageT>, new()
            where IndT : struct, IConvertible
        {
            // m is 1 for null values, so k % m below is always 0 and never a division by zero.
            // Each write then takes default, which is zero.
            long n = A.S.NumberOfElements, m = ReferenceEquals(values, null) ? 1 : values.S.NumberOfElements;
            // ToArray runs target on every index now, so an out-of-range index throws before
            // anything is written. For a floating index type, ToInt64 rounds to the nearest
            // integer.
            var targets = indices.Select(i => target(i.ToInt64(CultureInfo.InvariantCulture), n, mode)).ToArray();
            // Empty values write nothing, but the indices above were still checked. No indices
            // means no write and no throw, even on an empty A.
            if (m == 0 || targets.Length == 0) return;
            // This is taken only after every check has passed, so a throwing call leaves A
            // unchanged.
            var storage = A.WritableStorage();
            // Values repeat cyclically: 5 targets and values [a,b] write a,b,a,b,a. When a target
            // appears twice, the later write wins.
            for (long k = 0; k < targets.Length; k++)
                storage.SetValueSeq(ReferenceEquals(values, null) ? default : values.GetSeq(k % m), targets[k]);
        }

        static long target(long i, long n, PutModes mode)
        {
            // No mode can place an index in an empty array. Wrap would also divide by zero.
            if (n == 0) throw new IndexOutOfRangeException("put cannot write into an empty array");
            switch (mode)
            {
                // C# % keeps the sign of i, so n is added before the second %: i = -7, n = 5 gives
                // -2, then 3, then 3.
                case PutModes.Wrap: return (i % n + n) % n;
                // With n = 5, -3 becomes 0 and 9 becomes 4.
                case PutModes.Clip: return Math.Clamp(i, 0, n - 1);
                default:
                    // Raise accepts -n..n-1. -1 is the last element, n-1.
                    if (i < -n || i >= n) throw new IndexOutOfRangeException($"index {i} is out of range for {n} elements");
                    return i < 0 ? i + n : i;
            }
        }

        /// <summary>Repeats each element of A (of the sequence of all elements, in column major order, for a null
        /// axis) or each slice along axis: repeats holds one count for all, or one per element or slice.</summary>
        public static RetT repeat<T1, LocalT, InT, OutT, RetT, StorageT, IndT>(ConcreteArray<T1, LocalT, InT, OutT, RetT, StorageT> A, BaseArray<IndT> repeats, uint? axis = null)
            where T1 : struct
            where LocalT : Mutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T1, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T1, LocalT, InT, OutT, RetT, StorageT>, new()
            where IndT : struct, IConvertible
        {
            // axis is uint?, so a null axis compares false and passes.
            if (axis >= A.S.NumberOfDimensions) throw new ArgumentOutOfRangeException(nameof(axis), $"axis {axis} is out of range for {A.S.NumberOfDimensions} dimensions");
            // With a null axis, A is treated as the sequence of all its elements.
            long len = axis.HasValue ? A.S[(int)axis.Value] : A.S.NumberOfElements;
            var counts = repeats.Select(r => r.ToInt64(CultureInfo.InvariantCulture)).ToArray();
            // A single count applies to every element or slice. Otherwise there must be one count
            // per element or slice.
            if (counts.Length != 1 && counts.Length != len) throw new ArgumentException($"{counts.Length} repeats do not fit {len} elements");
            if (counts.Any(c => c < 0)) throw new ArgumentException("repeats may not be negative");
            // source lists position i once per its count: counts [2,0,1] give 0,0,2. A zero count
            // drops that element or slice.
            var source = new System.Collections.Generic.List<long>();
            for (long i = 0; i < len; i++)
                for (long c = counts[counts.Length == 1 ? 0 : i]; c > 0; c--) source.Add(i);
            BaseArray index = MathInternal.vector(source.ToArray());
            // A single index selects from the sequence of all elements.
            if (!axis.HasValue) return A[index];
            // Every other dimension is taken whole, so whole slices are repeated along axis.
            var indices = Enumerable.Repeat(Globals.full, (int)A.S.NumberOfDimensions).ToArray();
            indices[axis.Value] = index;
            return A[indices];
        }

        /// <summary>
        /// Distinct keeps a dimension from being reduced twice when two axes name it: on 2
        /// dimensions, 0 and -2 are both dimension 0. A null axes means all dimensions.
        /// </summary>
        static int[] axesOf<IndT>(Size s, BaseArray<IndT> axes) where IndT : struct, IConvertible
            => ReferenceEquals(axes, null) ? Enumerable.Range(0, (int)s.NumberOfDimensions).ToArray()
                : axes.Select(a => axis(s, a.ToInt64(CultureInfo.InvariantCulture))).Distinct().ToArray();

        /// <summary>The dimension that a numpy axis names: a negative one counts from the end.</summary>
        static int axis(Size s, long axis)
        {
            // On 3 dimensions, -1 gives 2. -4 gives -1 and throws.
            long n = s.NumberOfDimensions, d = axis < 0 ? axis + n : axis;
            if (d < 0 || d >= n) throw new ArgumentOutOfRangeException(nameof(axis), $"axis {axis} is out of range for {n} dimensions");
            return (int)d;
        }

        /// <summary>Removes the reduced dimensions unless they are kept.</summary>
        static void drop(Size s, int[] dims, bool keepdims)
        {
            // Dimensions are removed from the highest down, so removing one does not shift the
            // index of another still to be removed: [0,2] removes 2, then 0.
            if (!keepdims) foreach (int d in dims.OrderByDescending(d => d)) s.RemoveDimension((uint)d);
        }

        /// <summary>
        /// all(x != 0) is computed as not any(x == 0), so both tests run on the one Any kernel.
        /// </summary>
        static RetLogical test<T, IndT>(bool all, BaseArray<T> a, BaseArray<IndT> axes, bool keepdims) where IndT : struct, IConvertible
        {
            // all is "no zero along the axes", any is "a non-zero along the axes".
            var s = (a == default(T)).Storage;
            // For any, the zero mask is turned into a non-zero mask before the Any pass.
            if (!all) not(s);
            var dims = axesOf(a.S, axes);
            // Each pass reduces one dimension of the previous result.
            foreach (int d in dims) s = InnerLoops.Any.Bool.Instance.operate(s, d);
            // For all, the inversion comes after the Any passes. Doing it before would test
            // something else.
            if (all) not(s);
            drop(s.S, dims, keepdims);
            return s.RetArray;
        }

        static void not(LogicalStorage s)
        {
            // Inverts in place over every element of s.
            for (long i = 0, n = s.S.NumberOfElements; i < n; i++) s.SetValueSeq(!s.GetValue(i), i);
        }

        static RetArray<T> reduce<T, IndT>(string operation, BaseArray<T> a, BaseArray<IndT> axes, bool keepdims) where IndT : struct, IConvertible
        {
            // The operation name and element type select the kernel. The names used here must
            // match kernels that exist.
            var kernel = KernelLookup.Get<Func<Storage<T>, int, Storage<T>>>(operation, typeof(T));
            var s = BaseArray<T>.StorageOf(a);
            var dims = axesOf(s.S, axes);
            // Without dimensions to reduce, s would still be a's own storage object when it is
            // returned as the result.
            if (dims.Length == 0) s = s.Copy();
            foreach (int d in dims) s = kernel(s, d);
            // The kernels give 0 along an empty dimension; the empty product is 1.
            if (operation == "Prod" && dims.Any(d => a.S[d] == 0))
            {
                // 1 is made in T through the same conversion that mean uses.
                T one = MathInternal.convert<double, T>(1.0).GetValue(0);
                for (long i = 0, n = s.S.NumberOfElements; i < n; i++) s.SetValueSeq(one, i);
            }
            drop(s.S, dims, keepdims);
            return s.RetArray;
        }

        static RetArray<T> meanOf<T, IndT>(BaseArray<T> a, BaseArray<IndT> axes, bool keepdims) where IndT : struct, IConvertible
        {
            var dims = axesOf(a.S, axes);
            // count is the number of elements per result: a 3x4 array with null axes gives 12. An
            // empty axes gives 1.
            long count = dims.Aggregate(1L, (n, d) => n * a.S[d]);
            // The sum keeps the reduced dimensions so it lines up with the division. They are
            // dropped only afterwards, with the same dims.
            var sum = BaseArray<T>.StorageOf(reduce("Sum", a, axes, true));
            // Every sum is divided by the one count. For a zero-length axis, count is 0, which
            // makes 0/0, NaN for float and double.
            var s = KernelLookup.Get<Func<Storage<T>, Storage<T>, Storage<T>>>("Divide", typeof(T))(sum, BaseArray<T>.StorageOf(MathInternal.convert<double, T>((double)count)));
            drop(s.S, dims, keepdims);
            return s.RetArray;
        }

        static RetArray<T> cumulate<T, IndT>(string operation, BaseArray<T> a, IndT? axis) where IndT : struct, IConvertible
        {
            var s = BaseArray<T>.StorageOf(a);
            // With a null axis, all elements are copied into one column (2x3 becomes 6x1), so
            // cumulating along dimension 0 runs in column-major order.
            if (!axis.HasValue) s = s.Copy(new Size(s.S.NumberOfElements, 1));
            // A given axis is resolved as numpy does, with negative values counting from the end.
            return KernelLookup.Get<Func<Storage<T>, int, Storage<T>>>(operation, typeof(T))(s, axis.HasValue ? numpyInternal.axis(s.S, axis.Value.ToInt64(CultureInfo.InvariantCulture)) : 0).RetArray;
        }
    }
}
