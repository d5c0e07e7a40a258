using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin
{
    // The functions that the numpy part (009) calls: creation, reductions to the largest or smallest
    // elements with their indices, sorting, tests and conversions. They run the kernels of 006
    // (InnerLoops.<Operation>.<Type>); where an element type has no kernel, they compute on the storage.
    // A negative dim means the first dimension longer than 1, as in ILMath.
    public static partial class MathInternal
    {
        internal delegate Storage<T> ReduceWithIndices<T>(Storage<T> A, int dim, out Storage<long> indices);

        /// <summary>A column vector of the given elements.</summary>
        public static RetArray<T> vector<T>(params T[] values)
        {
            var s = Storage<T>.Create(new Size(values.Length, 1));
            for (int i = 0; i < values.Length; i++) s.SetValueSeq(values[i], i);
            return s.RetArray;
        }

        #region max, min
        // The largest (smallest) elements along dim, NaNs left out; an all-NaN line gives NaN at index -1.
        // I receives the positions along dim; keepdim false drops dim from the result and from I.
        public static RetArray<float> max(BaseArray<float> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<long> max(BaseArray<long> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<ulong> max(BaseArray<ulong> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<int> max(BaseArray<int> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<uint> max(BaseArray<uint> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<short> max(BaseArray<short> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<ushort> max(BaseArray<ushort> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<sbyte> max(BaseArray<sbyte> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<byte> max(BaseArray<byte> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<fcomplex> max(BaseArray<fcomplex> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<complex> max(BaseArray<complex> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(true, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<double> min(BaseArray<double> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(false, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<float> min(BaseArray<float> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(false, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<complex> min(BaseArray<complex> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(false, true, A, I, workDim(A.S, dim), keepdim);
        public static RetArray<fcomplex> min(BaseArray<fcomplex> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => extreme(false, true, A, I, workDim(A.S, dim), keepdim);

        // The largest (smallest) of all elements, a scalar; I receives its position among the elements taken in
        // the given order. ignoreNaN false: a NaN is the result.
        public static RetArray<float> maxall(BaseArray<float> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<long> maxall(BaseArray<long> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<ulong> maxall(BaseArray<ulong> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<int> maxall(BaseArray<int> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<uint> maxall(BaseArray<uint> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<short> maxall(BaseArray<short> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<ushort> maxall(BaseArray<ushort> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<sbyte> maxall(BaseArray<sbyte> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<byte> maxall(BaseArray<byte> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<fcomplex> maxall(BaseArray<fcomplex> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<complex> maxall(BaseArray<complex> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(true, A, I, order, ignoreNaN);
        public static RetArray<double> minall(BaseArray<double> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(false, A, I, order, ignoreNaN);
        public static RetArray<float> minall(BaseArray<float> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(false, A, I, order, ignoreNaN);
        public static RetArray<complex> minall(BaseArray<complex> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(false, A, I, order, ignoreNaN);
        public static RetArray<fcomplex> minall(BaseArray<fcomplex> A, OutArray<long> I, StorageOrders order, bool ignoreNaN) => extremeAll(false, A, I, order, ignoreNaN);

        static RetArray<T> extremeAll<T>(bool max, BaseArray<T> A, OutArray<long> I, StorageOrders order, bool ignoreNaN)
            => extreme(max, ignoreNaN, BaseArray<T>.StorageOf(A).Copy(new Size(A.S.NumberOfElements, 1), order).RetArray, I, 0, true);

        /// <summary>The largest (<paramref name="max"/>) or smallest elements of A along <paramref name="dim"/>, by the
        /// kernel that ignores NaNs or the one that gives NaN (Max_npNaN, ...; integer types have only the first).
        /// Where the element type has no kernel, the elements are compared here (NaNs left out).</summary>
        internal static RetArray<T> extreme<T>(bool max, bool ignoreNaN, BaseArray<T> A, OutArray<long> I, int dim, bool keepdim)
        {
            var s = BaseArray<T>.StorageOf(A);
            string operation = max ? "Max" : "Min";
            if (s.S[dim] == 0) throw new ArgumentException($"{operation} of an empty dimension has no value");
            var kernel = (ignoreNaN ? null : KernelLookup.Find<ReduceWithIndices<T>>(operation + "_npNaN", typeof(T)))
                ?? KernelLookup.Find<ReduceWithIndices<T>>(operation, typeof(T));
            Storage<long> indices;
            var result = kernel != null ? kernel(s, dim, out indices) : pick(s, dim, max, out indices);
            if (!keepdim)
            {
                result.S.RemoveDimension((uint)dim);
                indices.S.RemoveDimension((uint)dim);
            }
            if (!ReferenceEquals(I, null)) I.a = indices.RetArray;
            return result.RetArray;
        }

        static Storage<T> pick<T>(Storage<T> A, int dim, bool max, out Storage<long> indices)
        {
            var w = new WorkDim(A.S, dim);
            var Out = Storage<T>.Create(w.Resize(A.S, 1));
            indices = Storage<long>.Create(w.Resize(A.S, 1));
            long len = A.S[dim], stride = A.S.GetStride(dim), k = 0;
            foreach (long first in KernelHelpers.LineStarts(A.S, dim))
            {
                long best = -1;
                T v = Ops<T>.NaN;
                for (long j = 0; j < len; j++)
                {
                    T x = A.ReadAt(first + j * stride);
                    if (!Ops<T>.IsNaN(x) && (best < 0 || (max ? Ops<T>.Greater(x, v) : Ops<T>.Less(x, v)))) { best = j; v = x; }
                }
                Out.SetValueSeq(v, k);
                indices.SetValueSeq(best, k++);
            }
            return Out;
        }
        #endregion

        #region sort
        // A sorted copy of A along dim, ascending or descending, NaNs last. I (if given) receives the former
        // position along dim of each element.
        public static RetArray<double> sort(BaseArray<double> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<fcomplex> sort(BaseArray<fcomplex> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<complex> sort(BaseArray<complex> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<float> sort(BaseArray<float> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<long> sort(BaseArray<long> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<ulong> sort(BaseArray<ulong> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<int> sort(BaseArray<int> A, OutArray<long> I, int dim, bool descending) => sortOf(A, I, dim, descending);
        public static RetArray<long> sort(BaseArray<long> A, int dim = -1, bool descending = false) => sortOf(A, null, dim, descending);

        static RetArray<T> sortOf<T>(BaseArray<T> A, OutArray<long> I, int dim, bool descending)
        {
            var s = BaseArray<T>.StorageOf(A).Copy();
            dim = workDim(s.S, dim);
            if (ReferenceEquals(I, null))
                KernelLookup.Get<Action<Storage<T>, int>>(descending ? "SortDesc" : "SortAsc", typeof(T))(s, dim);
            else
                I.a = KernelLookup.Get<Func<Storage<T>, int, Storage<long>>>(descending ? "SortIndDesc" : "SortIndAsc", typeof(T))(s, dim).RetArray;
            return s.RetArray;
        }
        #endregion

        #region tests, conversions
        /// <summary>The sequential indices of the true elements, as a column.</summary>
        public static RetArray<long> find(BaseArray<bool> A)
        {
            var found = new List<long>();
            long i = 0;
            foreach (bool b in A)
            {
                if (b) found.Add(i);
                i++;
            }
            return vector(found.ToArray());
        }

        /// <summary>True if any element is true.</summary>
        public static RetLogical anyall(BaseArray<bool> A)
            => InnerLoops.Anyall.Bool.Instance.operate(((ConcreteArray<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>)A).Storage).RetArray;

        public static RetArray<double> real(BaseArray<complex> A) => map(A, x => x.real);
        public static RetArray<float> real(BaseArray<fcomplex> A) => map(A, x => x.real);
        public static RetArray<double> imag(BaseArray<complex> A) => map(A, x => x.imag);
        public static RetArray<float> imag(BaseArray<fcomplex> A) => map(A, x => x.imag);

        /// <summary>The elements converted to Tout, as a cast does: complex numbers give their real part, numbers
        /// become complex with imaginary part 0, true is 1, and a number is true if it is not 0.</summary>
        public static RetArray<Tout> convert<Tin, Tout>(BaseArray<Tin> A) => map(A, Converter<Tin, Tout>.F);

        /// <summary>f of each element of A, in an array of A's size.</summary>
        static RetArray<Tout> map<Tin, Tout>(BaseArray<Tin> A, Func<Tin, Tout> f)
        {
            var s = Storage<Tout>.Create(new Size(KernelHelpers.Dims(A.S, (int)A.S.NumberOfDimensions)));
            long i = 0;
            foreach (var x in A) s.SetValueSeq(f(x), i++);
            return s.RetArray;
        }

        static class Converter<Tin, Tout>
        {
            static readonly ParameterExpression x = Expression.Parameter(typeof(Tin));
            internal static readonly Func<Tin, Tout> F = Expression.Lambda<Func<Tin, Tout>>(cast(x, typeof(Tout)), x).Compile();
        }

        static Expression cast(Expression e, Type to)
        {
            if (e.Type == to) return e;
            if (e.Type == typeof(bool)) return cast(Expression.Condition(e, Expression.Constant(1.0), Expression.Constant(0.0)), to);
            if (to == typeof(bool)) return Expression.NotEqual(e, Expression.Default(e.Type));
            if (e.Type.IsPrimitive && to.IsPrimitive) return Expression.Convert(e, to);
            if (e.Type.IsPrimitive) return cast(Expression.Convert(Expression.Convert(e, typeof(double)), typeof(complex)), to);
            if (to.IsPrimitive) return Expression.Convert(Expression.Convert(e, typeof(double)), to);
            return Expression.Convert(e, to);
        }

        /// <summary>The comparisons of the element type's operators, and its NaN (default for types without one).</summary>
        static class Ops<T>
        {
            static readonly ParameterExpression x = Expression.Parameter(typeof(T)), y = Expression.Parameter(typeof(T));
            internal static readonly Func<T, T, bool> Greater = Expression.Lambda<Func<T, T, bool>>(Expression.GreaterThan(x, y), x, y).Compile();
            internal static readonly Func<T, T, bool> Less = Expression.Lambda<Func<T, T, bool>>(Expression.LessThan(x, y), x, y).Compile();
            internal static readonly Func<T, bool> IsNaN = Expression.Lambda<Func<T, bool>>(Expression.NotEqual(x, x), x).Compile();
            internal static readonly T NaN = (T)(typeof(T).GetField("NaN")?.GetValue(null) ?? default(T));
        }

        /// <summary>The working dimension: dim, or if it is negative the first dimension longer than 1.</summary>
        static int workDim(Size s, int dim)
        {
            if (dim >= 0) return dim;
            for (int d = 0; d < s.NumberOfDimensions; d++) if (s[d] != 1) return d;
            return 0;
        }
        #endregion
    }
}
