/*
 * Adds numpy-style sum, cumsum and prod as extension methods on ILNumerics arrays of several
 * element types, each returning a RetArray of the same element type as its input. Every method is
 * a single return statement that forwards to the matching numpyInternal routine, so all the
 * numeric work, axis checks and result shaping happen there. The overloads differ only in how the
 * axis argument is supplied: not at all, as one int wrapped by vector(axis), or as a
 * BaseArray<IndT> of axes passed on unchanged. No state is kept between calls, so the overloads
 * can be called in any order.
 */
using System;
using System.Runtime.CompilerServices;
using ILNumerics;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Enums;
using ILNumerics.Core.Functions;
using ILNumerics.Core.Functions.Builtin;
using static ILNumerics.Core.Functions.Builtin.MathInternal;
using static ILNumerics.ExtensionMethods;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core;
using ILNumerics.Core.Expressions;

namespace ILNumerics {
    public static partial class ExtensionMethods {
        #region Extension Methods
        #region Sum
        /// <summary>
        /// Reduction of a byte array with no axis argument: null is passed for axes, the same value
        /// the generic overloads use as their default. Because a null literal carries no element
        /// type, the type argument long has to be written out for numpyInternal.sum to compile; it
        /// selects an instantiation and supplies no axis values.
        /// </summary>
        public static RetArray<byte> sum(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A,  
                                         bool keepdims = false) {
            // Calls such as A.sum() or A.sum(true) resolve to this overload, since a generic
            // sum<IndT> cannot infer IndT when no axes argument is given.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// Single-axis form for byte: the int axis goes through vector(axis) into a
        /// BaseArray&lt;int&gt;, so numpyInternal.sum is instantiated with IndT = int to match.
        /// A.sum(1) binds here rather than to the bool overload, because an int literal does not
        /// convert to bool.
        /// </summary>
        public static RetArray<byte> sum(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, 
                                         int axis, 
                                         bool keepdims = false) {
            // keepdims is forwarded unchanged, so any effect it has on the result shape is decided
            // by numpyInternal.sum.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// General form for sbyte: axes and keepdims pass through untouched, and IndT is inferred
        /// from the axes argument, for example int for a BaseArray&lt;int&gt;. Keeping the null
        /// default requires an explicit type argument such as A.sum&lt;int&gt;(), because IndT
        /// cannot be inferred from an omitted argument.
        /// </summary>
        public static RetArray<sbyte> sum<IndT>(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, 
                                                BaseArray<IndT> axes = null, 
                                                bool keepdims = false) where IndT : struct, IConvertible {
            // No conversion or check happens at this level; the element type of axes reaches
            // numpyInternal.sum as IndT, limited only by the struct and IConvertible constraints.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);      
        }
        
        /// <summary>
        /// sbyte overload with no axes: long is named only so numpyInternal.sum&lt;long&gt; has a
        /// concrete IndT, because the null argument cannot supply one.
        /// </summary>
        public static RetArray<sbyte> sum(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A,  
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// One sbyte axis given as a plain int is handed on as vector(axis); the result of A.sum(0)
        /// for sbyte therefore comes from the same numpyInternal path as
        /// A.sum&lt;int&gt;(vector(0)).
        /// </summary>
        public static RetArray<sbyte> sum(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, 
                                          int axis, 
                                          bool keepdims = false) {
            // The explicit int type argument has to agree with what vector(axis) produces for an
            // int; changing one without the other stops this line from compiling.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// fcomplex reduction over the axes given as a BaseArray&lt;IndT&gt;; apart from the
        /// element type it matches the sbyte overload, with no complex-specific handling here.
        /// </summary>
        public static RetArray<fcomplex> sum<IndT>(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, 
                                                   BaseArray<IndT> axes = null, 
                                                   bool keepdims = false) where IndT : struct, IConvertible {
            // Both complex element types reach numpyInternal.sum with the same signature as the
            // integer types; whatever precision or accumulation rules apply are chosen by the
            // callee.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);      
        }
        
        /// <summary>
        /// fcomplex overload with no axis argument; passing null with IndT fixed to long keeps the
        /// call from needing a generic argument at the call site.
        /// </summary>
        public static RetArray<fcomplex> sum(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A,  
                                             bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// Single-axis fcomplex sum; A.sum(0) and A.sum(0, true) both bind here, the second with
        /// keepdims set.
        /// </summary>
        public static RetArray<fcomplex> sum(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, 
                                             int axis, 
                                             bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// complex counterpart of the generic fcomplex overload: any value-type IConvertible index
        /// array can name the axes, and it is forwarded as given.
        /// </summary>
        public static RetArray<complex> sum<IndT>(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, 
                                                  BaseArray<IndT> axes = null, 
                                                  bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);      
        }
        
        /// <summary>
        /// complex overload with no axis: the caller writes only A.sum() or A.sum(keepdims), and
        /// null with IndT = long is supplied here.
        /// </summary>
        public static RetArray<complex> sum(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A,  
                                            bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// complex sum along one int axis, passed on through vector(axis) with IndT = int.
        /// </summary>
        public static RetArray<complex> sum(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, 
                                            int axis, 
                                            bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// float reduction over a BaseArray&lt;IndT&gt; of axes; IndT is fixed per call by the axes
        /// argument's element type, and keepdims is forwarded as given.
        /// </summary>
        public static RetArray<float> sum<IndT>(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, 
                                                BaseArray<IndT> axes = null, 
                                                bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);      
        }
        
        /// <summary>
        /// float overload with no axes: null plus the explicit type argument long, as for the other
        /// element types in this region.
        /// </summary>
        public static RetArray<float> sum(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A,  
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// float sum along one axis; an int argument selects this overload rather than the generic
        /// one, because a plain int is not a BaseArray&lt;IndT&gt;.
        /// </summary>
        public static RetArray<float> sum(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, 
                                          int axis, 
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.sum<int>(A, vector(axis), keepdims);      
        }
        
        #endregion
        #region Cumsum
        /// <summary>
        /// Unlike sum and prod, cumsum takes one scalar axis of type IndT rather than an array of
        /// axes, and has no keepdims parameter. The value is forwarded unchanged and IndT is
        /// inferred from it: A.cumsum(0) uses int, A.cumsum(0L) uses long.
        /// </summary>
        public static RetArray<double> cumsum<IndT>(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, 
                                                    IndT axis) where IndT : struct, IConvertible {
            // Passing IndT explicitly matches what inference would give from axis, so this call
            // binds to the same instantiation either way.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// Axis-free cumulative sum for double: numpyInternal.cumsum is called with no axis
        /// argument, and long is named because nothing in the call lets the compiler infer IndT.
        /// How the elements are ordered along the accumulation is decided by the callee.
        /// </summary>
        public static RetArray<double> cumsum(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A) {
            // A.cumsum() resolves here, since the generic overload requires an axis argument and
            // has no default for it.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// ulong cumsum along one axis; any struct IConvertible index type can name the axis, for
        /// example a byte or a long value.
        /// </summary>
        public static RetArray<ulong> cumsum<IndT>(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, 
                                                   IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// ulong cumsum with no axis; the result element type stays ulong, and this wrapper does
        /// not widen the accumulator.
        /// </summary>
        public static RetArray<ulong> cumsum(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// long cumsum along the given scalar axis, forwarded to numpyInternal.cumsum&lt;IndT&gt;
        /// without conversion.
        /// </summary>
        public static RetArray<long> cumsum<IndT>(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, 
                                                  IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// long cumsum without an axis; the long type argument here is the index type, unrelated to
        /// the long element type of A.
        /// </summary>
        public static RetArray<long> cumsum(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// uint cumsum along one axis; the axis value reaches numpyInternal.cumsum as the caller
        /// typed it.
        /// </summary>
        public static RetArray<uint> cumsum<IndT>(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, 
                                                  IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// uint cumsum with no axis; the result is a RetArray&lt;uint&gt;, so the callee sets the
        /// element type of the running sums.
        /// </summary>
        public static RetArray<uint> cumsum(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// int cumsum along a scalar axis of any struct IConvertible type; A.cumsum(1) infers IndT
        /// = int.
        /// </summary>
        public static RetArray<int> cumsum<IndT>(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, 
                                                 IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// int cumsum without an axis, routed through the same long-instantiated, axis-free
        /// numpyInternal.cumsum call as the other element types.
        /// </summary>
        public static RetArray<int> cumsum(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// ushort cumsum along one axis, with no keepdims parameter because cumsum is not a
        /// reduction.
        /// </summary>
        public static RetArray<ushort> cumsum<IndT>(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, 
                                                    IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// ushort cumsum with no axis; because the result is a RetArray&lt;ushort&gt;, sums beyond
        /// that type's range are handled by numpyInternal.cumsum, not here.
        /// </summary>
        public static RetArray<ushort> cumsum(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// short cumsum along the given axis, forwarded unchanged with its inferred IndT.
        /// </summary>
        public static RetArray<short> cumsum<IndT>(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, 
                                                   IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// short cumsum with no axis argument, forwarded as numpyInternal.cumsum&lt;long&gt;(A).
        /// </summary>
        public static RetArray<short> cumsum(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// byte cumsum along one axis; only a scalar is accepted here, so several axes cannot be
        /// named in one call.
        /// </summary>
        public static RetArray<byte> cumsum<IndT>(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, 
                                                  IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// byte cumsum with no axis; with a RetArray&lt;byte&gt; result, for example the elements
        /// 200 and 100 give running sums whose second value does not fit in a byte, and
        /// numpyInternal.cumsum decides that outcome.
        /// </summary>
        public static RetArray<byte> cumsum(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// sbyte cumsum along the given scalar axis, forwarded with IndT as inferred.
        /// </summary>
        public static RetArray<sbyte> cumsum<IndT>(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, 
                                                   IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// sbyte cumsum with no axis, the element type kept as sbyte in the returned array.
        /// </summary>
        public static RetArray<sbyte> cumsum(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// fcomplex cumsum along one axis; the complex element type does not change how the axis is
        /// passed.
        /// </summary>
        public static RetArray<fcomplex> cumsum<IndT>(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, 
                                                      IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// fcomplex cumsum with no axis; the explicit long type argument stands in for the missing
        /// axis type.
        /// </summary>
        public static RetArray<fcomplex> cumsum(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// complex cumsum along the given axis, passed to numpyInternal.cumsum&lt;IndT&gt;
        /// unchanged.
        /// </summary>
        public static RetArray<complex> cumsum<IndT>(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, 
                                                     IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// complex cumsum with no axis argument, forwarded as numpyInternal.cumsum&lt;long&gt;(A).
        /// </summary>
        public static RetArray<complex> cumsum(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        /// <summary>
        /// float cumsum along one scalar axis; A.cumsum(0) infers IndT = int and binds here.
        /// </summary>
        public static RetArray<float> cumsum<IndT>(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, 
                                                   IndT axis) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<IndT>(A, axis);      
        }
        
        /// <summary>
        /// float cumsum without an axis, using the same axis-free call as the other element types
        /// in this region.
        /// </summary>
        public static RetArray<float> cumsum(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.cumsum<long>(A);      
        }
        
        #endregion
        #region Prod
        /// <summary>
        /// Product reduction for double with the same three overload shapes as sum: a
        /// BaseArray&lt;IndT&gt; of axes, no axes, or one int axis. Here axes and keepdims go to
        /// numpyInternal.prod untouched, and IndT is inferred from axes.
        /// </summary>
        public static RetArray<double> prod<IndT>(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, 
                                                  BaseArray<IndT> axes = null, 
                                                  bool keepdims = false) where IndT : struct, IConvertible {
            // Leaving axes at its null default needs an explicit type argument, for example
            // A.prod<int>(), because IndT cannot be inferred from an omitted argument.
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// double product with no axes: null is passed with IndT fixed to long, and A.prod() or
        /// A.prod(true) binds here.
        /// </summary>
        public static RetArray<double> prod(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A,  
                                            bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// double product along one int axis, wrapped by vector(axis) so IndT = int; an int literal
        /// cannot bind to the bool overload.
        /// </summary>
        public static RetArray<double> prod(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, 
                                            int axis, 
                                            bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// ulong product over a BaseArray&lt;IndT&gt; of axes, forwarded with keepdims.
        /// </summary>
        public static RetArray<ulong> prod<IndT>(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, 
                                                 BaseArray<IndT> axes = null, 
                                                 bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// ulong product with no axes, returning RetArray&lt;ulong&gt;; this wrapper does not
        /// change the result's element type.
        /// </summary>
        public static RetArray<ulong> prod(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A,  
                                           bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// ulong product along one int axis, passed on as vector(axis).
        /// </summary>
        public static RetArray<ulong> prod(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, 
                                           int axis, 
                                           bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// long product over the given axes; any struct IConvertible index element type is
        /// accepted.
        /// </summary>
        public static RetArray<long> prod<IndT>(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, 
                                                BaseArray<IndT> axes = null, 
                                                bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// long product without axes, forwarded as null with the type argument long.
        /// </summary>
        public static RetArray<long> prod(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A,  
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// long product along a single int axis; vector(axis) and the explicit int type argument
        /// must agree.
        /// </summary>
        public static RetArray<long> prod(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, 
                                          int axis, 
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// uint product over a BaseArray&lt;IndT&gt; of axes, with keepdims passed through.
        /// </summary>
        public static RetArray<uint> prod<IndT>(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, 
                                                BaseArray<IndT> axes = null, 
                                                bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// uint product without axes; the explicit long type argument makes the null call compile.
        /// </summary>
        public static RetArray<uint> prod(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A,  
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// uint product along one int axis, forwarded through vector(axis).
        /// </summary>
        public static RetArray<uint> prod(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, 
                                          int axis, 
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// int product over the given axes, with IndT taken from the axes array's element type.
        /// </summary>
        public static RetArray<int> prod<IndT>(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, 
                                               BaseArray<IndT> axes = null, 
                                               bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// int product with no axes; the returned array stays RetArray&lt;int&gt;, so products
        /// beyond the int range are handled by the callee.
        /// </summary>
        public static RetArray<int> prod(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A,  
                                         bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// int product along one axis; A.prod(0, true) binds here with keepdims set.
        /// </summary>
        public static RetArray<int> prod(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, 
                                         int axis, 
                                         bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// ushort product over a BaseArray&lt;IndT&gt; of axes, forwarded unchanged.
        /// </summary>
        public static RetArray<ushort> prod<IndT>(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, 
                                                  BaseArray<IndT> axes = null, 
                                                  bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// ushort product with no axes, forwarded as null with IndT = long.
        /// </summary>
        public static RetArray<ushort> prod(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A,  
                                            bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// ushort product along a single int axis, wrapped by vector(axis).
        /// </summary>
        public static RetArray<ushort> prod(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, 
                                            int axis, 
                                            bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// short product over the given axes, with keepdims forwarded.
        /// </summary>
        public static RetArray<short> prod<IndT>(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, 
                                                 BaseArray<IndT> axes = null, 
                                                 bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// short product with no axes, using the same null-plus-long call as the other element
        /// types.
        /// </summary>
        public static RetArray<short> prod(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A,  
                                           bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// short product along one int axis; vector(axis) supplies the BaseArray&lt;int&gt; that
        /// prod&lt;int&gt; expects.
        /// </summary>
        public static RetArray<short> prod(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, 
                                           int axis, 
                                           bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// byte product over a BaseArray&lt;IndT&gt; of axes; even a few factors such as 16 and 32
        /// give 512, outside the byte range, so how such results are stored is decided by
        /// numpyInternal.prod.
        /// </summary>
        public static RetArray<byte> prod<IndT>(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, 
                                                BaseArray<IndT> axes = null, 
                                                bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// byte product with no axes, forwarded as null with the type argument long.
        /// </summary>
        public static RetArray<byte> prod(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A,  
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// byte product along one int axis, passed on through vector(axis).
        /// </summary>
        public static RetArray<byte> prod(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, 
                                          int axis, 
                                          bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// sbyte product over the given axes, forwarded with IndT inferred from axes.
        /// </summary>
        public static RetArray<sbyte> prod<IndT>(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, 
                                                 BaseArray<IndT> axes = null, 
                                                 bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// sbyte product with no axes; null with IndT = long.
        /// </summary>
        public static RetArray<sbyte> prod(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A,  
                                           bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        
        /// <summary>
        /// sbyte product along a single int axis, forwarded as vector(axis) with IndT = int.
        /// </summary>
        public static RetArray<sbyte> prod(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, 
                                           int axis, 
                                           bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<int>(A, vector(axis), keepdims);      
        }
        
        /// <summary>
        /// fcomplex product over a BaseArray&lt;IndT&gt; of axes, with the same shape as the
        /// real-typed overloads.
        /// </summary>
        public static RetArray<fcomplex> prod<IndT>(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, 
                                                    BaseArray<IndT> axes = null, 
                                                    bool keepdims = false) where IndT : struct, IConvertible {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);      
        }
        
        /// <summary>
        /// fcomplex product with no axes: A.prod() or A.prod(keepdims) binds here, and null is
        /// passed with IndT fixed to long.
        /// </summary>
        public static RetArray<fcomplex> prod(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A,  
                                              bool keepdims = false) {
            return ILNumerics.Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);      
        }
        #endregion
        #endregion
    }
}
