/*
 * Adds numpy-style all and any reductions as extension methods on ILNumerics concrete arrays of
 * several numeric and complex element types, each returning a RetLogical. The methods hold no
 * logic of their own. Each forwards the array, an axes argument and the keepdims flag to the
 * matching routine in numpyInternal, which does the actual reduction. Within an element type the
 * overloads differ only in how axes arrive: as a BaseArray of index values, as one int, or not at
 * all. The last two forms are turned into the axes form before the call. No state is kept between
 * calls.
 */
using ILNumerics;
using System;
using ILNumerics.Core.Functions;
using ILNumerics.Core.Functions.Builtin;
using System.Runtime.CompilerServices;
using ILNumerics.Core.Exceptions;

namespace ILNumerics
{
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Most general all overload for double arrays. axes is a BaseArray whose elements name the
        /// dimensions to reduce, and IndT lets callers pass int, long or another convertible value
        /// type without converting first. Because IndT appears only in axes, a call that omits axes
        /// cannot infer IndT. So a.all() and a.all(true) bind to the non-generic overloads below,
        /// not to this one.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            // A, axes and keepdims pass through unchanged, so how a null axes array or an
            // out-of-range axis is handled is decided entirely inside numpyInternal.all.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes form for double arrays, reached by calls such as a.all() or a.all(keepdims:
        /// true), where no index type could be inferred.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>> A, bool keepdims = false)
        {
            // The explicit <int> is required because a null literal gives the compiler nothing to
            // infer IndT from. Here int only fixes the type argument, since no axes array is
            // passed.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// Single-axis form, reached by a.all(1) or a.all(0, true). An int first argument selects
        /// this overload over the keepdims-only one because int does not convert to bool.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>> A, int axis, bool keepdims = false)
        {
            // MathInternal.vector wraps the one axis number so that the same axes-taking
            // numpyInternal.all serves single and multiple axes alike. The axis value itself is
            // not checked at this point.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for ulong arrays. The element type only decides which numpyInternal.all
        /// overload receives the call; axes and keepdims are treated exactly as in the double
        /// version.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for ulong arrays: null axes with int as the type argument, as for double.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for ulong arrays. The axis stays an int even though the elements are ulong,
        /// because it indexes dimensions, not values.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>> A, int axis, bool keepdims = false)
        {
            // Same wrapping of the axis through MathInternal.vector as in the double overload.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for long arrays, forwarding the caller's axes array and keepdims flag as
        /// given.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for long arrays; the int type argument on the forwarded call only resolves
        /// IndT for the null axes.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for long arrays; a.all(2) here becomes an axes array holding 2 before
        /// numpyInternal.all is called.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for uint arrays; IndT and the element type are independent, so uint data can
        /// be reduced over axes given as long or int values.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for uint arrays, forwarding null axes.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for uint arrays, wrapping the axis with MathInternal.vector.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for int arrays. Since both the elements and a typical axes array are int,
        /// overload choice again rests on the argument shapes: a BaseArray selects this method, a
        /// plain int selects the one-axis overload.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for int arrays; keepdims is the only argument the caller can supply.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for int arrays. a.all(1, true) lands here with axis 1 and keepdims true.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for ushort arrays, forwarded without conversion of elements or axes.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for ushort arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for ushort arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for short arrays; negative element values need no special treatment here,
        /// since any test on the values happens in numpyInternal.all.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for short arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for short arrays. A negative axis number is passed through untouched, and
        /// its meaning is left to numpyInternal.all.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for byte arrays.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for byte arrays, again fixing IndT as int for the null axes.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for byte arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for sbyte arrays.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for sbyte arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for sbyte arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for fcomplex arrays. Whatever test decides truth for a complex element is
        /// applied inside numpyInternal.all; this wrapper only routes the call.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for fcomplex arrays; the result is still a RetLogical, not a complex array.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for fcomplex arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for complex arrays, with the same forwarding as the single-precision
        /// fcomplex version.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for complex arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for complex arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic all for float arrays.
        /// </summary>
        public static RetLogical all<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes all for float arrays.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis all for float arrays, the last all overload. Its axis wrapping matches every
        /// other one-axis all.
        /// </summary>
        public static RetLogical all(this ILNumerics.Core.Arrays.ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.all(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// any mirrors all for double arrays. It has the same overload shapes, IndT inference rule
        /// and argument forwarding, but calls numpyInternal.any, so only the reduction performed
        /// differs.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            // axes and keepdims go to numpyInternal.any exactly as received.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for double arrays, chosen for a.any() and a.any(true).
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>> A, bool keepdims = false)
        {
            // As with all, the explicit <int> exists only because null axes leave IndT
            // uninferable.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for double arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>> A, int axis, bool keepdims = false)
        {
            // The single axis is wrapped by MathInternal.vector so numpyInternal.any sees the same
            // axes form as in the generic overload.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for ulong arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for ulong arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for ulong arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for long arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for long arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for long arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for uint arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for uint arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for uint arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for int arrays; a BaseArray of axes selects this overload, while a plain int
        /// axis selects the one below.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for int arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for int arrays; a.any(0, true) arrives here with axis 0 and keepdims true.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for ushort arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for ushort arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for ushort arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for short arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for short arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for short arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for byte arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for byte arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for byte arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for sbyte arrays.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for sbyte arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for sbyte arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for fcomplex arrays; the truth test on complex values is done by
        /// numpyInternal.any.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// No-axes any for fcomplex arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>> A, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any<int>(A, null, keepdims);
        }
        /// <summary>
        /// One-axis any for fcomplex arrays.
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>> A, int axis, bool keepdims = false)
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, ILNumerics.Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }
        /// <summary>
        /// Generic any for complex arrays, taking axes as a BaseArray of any IConvertible value
        /// type and forwarding it unchanged.
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible
        {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
    }
}
