/*
 * Numpy-style reductions for ILNumerics arrays. The public any overloads for complex and float
 * arrays forward to numpyInternal.any, where a null axes array means the whole array is reduced
 * and a single int axis is first wrapped into a vector with MathInternal.vector. The two private
 * helpers serve argmin/argmax and min/max. Both pick between a whole-array function and a per-axis
 * function, turn a negative axis into a non-negative one, and hand the secondary result (values or
 * indices) back through an optional out array.
 */
using ILNumerics;
namespace ILNumerics {
    using System;
    using ILNumerics.Core.StorageLayer;
    using ILNumerics.Core.Arrays;
    using numpyInternal = ILNumerics.Core.Functions.Builtin.numpyInternal;
    using MathInternal = ILNumerics.Core.Functions.Builtin.MathInternal;

    public static partial class ExtensionMethods {

        #region any
        /// <summary>
        /// Test whether any array element along a given axis evaluates to <see cref="Logical.True"/>. 
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<complex,
                                                                                ILNumerics.Array<complex>,
                                                                                ILNumerics.InArray<complex>,
                                                                                ILNumerics.OutArray<complex>,
                                                                                ILNumerics.RetArray<complex>,
                                                                                ILNumerics.Core.StorageLayer.Storage<complex>> A, bool keepdims = false) {
            // Passing null axes reduces over every element. The type argument int only fills the
            // IndT parameter, because no index array is supplied.
            return numpyInternal.any<int>(a: A, axes: null, keepdims: keepdims);
        }

        /// <summary>
        /// Test whether any array element along a given axis evaluates to <see cref="Logical.True"/>. 
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<complex,
                                                                                ILNumerics.Array<complex>,
                                                                                ILNumerics.InArray<complex>,
                                                                                ILNumerics.OutArray<complex>,
                                                                                ILNumerics.RetArray<complex>,
                                                                                ILNumerics.Core.StorageLayer.Storage<complex>> A, int axis, bool keepdims = false) {
            // The single axis is wrapped into a one-element vector so that it uses the same axes
            // path as the generic overload.
            return numpyInternal.any<int>(a: A, axes: MathInternal.vector(axis), keepdims: keepdims);
        }

        /// <summary>
        /// Test whether any array element along a given axis evaluates to <see cref="Logical.True"/>. 
        /// </summary>
        public static RetLogical any<IndT>(this ILNumerics.Core.Arrays.ConcreteArray<float,
                                                                                Array<float>,
                                                                                InArray<float>,
                                                                                OutArray<float>,
                                                                                RetArray<float>,
                                                                                Storage<float>> A, BaseArray<IndT> axes = null, bool keepdims = false) where  IndT : struct,  IConvertible {
            // IndT lets callers pass an axes array of any struct IConvertible element type. When
            // axes keeps its null default, all elements are reduced.
            return numpyInternal.any<IndT>(a: A, axes: axes, keepdims: keepdims);
        }

        /// <summary>
        /// Test whether any array element along a given axis evaluates to <see cref="Logical.True"/>. 
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<float,
                                                                                ILNumerics.Array<System.Single>,
                                                                                ILNumerics.InArray<System.Single>,
                                                                                ILNumerics.OutArray<System.Single>,
                                                                                ILNumerics.RetArray<System.Single>,
                                                                                ILNumerics.Core.StorageLayer.Storage<System.Single>> A, bool keepdims = false) {
            // Float counterpart of the complex whole-array overload; axes is null, so the result
            // covers every element.
            return numpyInternal.any<int>(a: A, axes: null, keepdims: keepdims);
        }

        /// <summary>
        /// Test whether any array element along a given axis evaluates to <see cref="Logical.True"/>. 
        /// </summary>
        public static RetLogical any(this ILNumerics.Core.Arrays.ConcreteArray<float,
                                                                                ILNumerics.Array<System.Single>,
                                                                                ILNumerics.InArray<System.Single>,
                                                                                ILNumerics.OutArray<System.Single>,
                                                                                ILNumerics.RetArray<System.Single>,
                                                                                ILNumerics.Core.StorageLayer.Storage<System.Single>> A, int axis, bool keepdims = false) {
            // The axis becomes a one-element vector before being passed to the shared
            // implementation.
            return numpyInternal.any<int>(a: A, axes: MathInternal.vector(axis), keepdims: keepdims);
        }
        #endregion

        #region argmax
        /// <summary>
        /// Returns the indices of the minimum or maximum values along an axis.
        /// </summary>
        /// 
        /// <param name="A">Input array</param>
        /// <param name="axis">
        /// By default, the index is into the flattened array, otherwise along the specified axis.
        /// </param>
        /// <param name="values">
        /// (optional) variable to take the minimum or maximum values along given axis. 
        /// </param>
        /// 
        /// <returns>Array of indices.</returns>
        private static RetArray<long> performARGMINMAXInternal<T>(ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> A, ref int? axis, OutArray<T> values, StorageOrders order, bool ignoreNaNs,
            Func<ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>, OutArray<long>, StorageOrders, bool, RetArray<T>> func_all,
            Func<ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>, OutArray<long>, int, bool, RetArray<T>> func_axis) {
            // The working arrays are created inside an ILNumerics scope, and the results leave it
            // as RetArray values.
            using (Scope.Enter()) {
                Storage<T> s = A.Storage;
                Array<long> I = 0L;
                Array<T> R = null;
                // A null axis or a zero-dimensional input takes the whole-array function, which is
                // the only one that receives order and ignoreNaNs. Any axis value is ignored for
                // scalars.
                if (axis == null || s.S.NumberOfDimensions == 0) {
                    R = (Array<T>)func_all(A, (OutArray<long>)I, order, ignoreNaNs);
                } else {
                    // A negative axis is raised by the dimension count until it is non-negative,
                    // e.g. -1 on a 3-D array becomes 2 and -4 becomes -1 and then 2. Because axis
                    // is passed by ref, the caller sees the normalized value. The loop ends
                    // because the zero-dimension case was already sent down the other branch.
                    while (axis.Value < 0)
                        axis += (int)s.S.NumberOfDimensions;
                    // The per-axis function receives false for its bool argument, not the caller's
                    // ignoreNaNs.
                    R = (Array<T>)func_axis(A, (OutArray<long>)I, axis.Value, false);
                }
                // values is optional. When the caller supplied an out array, the reduced values
                // computed alongside the indices are stored into it through its a property.
                if (!object.Equals(values, null)) {
                    values.a = (RetArray<T>)R;
                }
                return (RetArray<long>)I;
            }
        }

        /// <summary>
        /// Mirror of the argmin/argmax helper. It returns the reduced values and fills the indices
        /// out array only when one was given, using the same axis normalization and the same choice
        /// between the two functions.
        /// </summary>
        private static RetArray<T> performMINMAXInternal<T>(ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> A, ref int? axis, OutArray<long> indices, StorageOrders order, bool ignoreNaNs,
            Func<ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>, OutArray<long>, StorageOrders, bool, RetArray<T>> func_all,
            Func<ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>, OutArray<long>, int, bool, RetArray<T>> func_axis) {
            using (Scope.Enter()) {
                Storage<T> s = A.Storage;
                Array<long> I = (Array<long>)(object.Equals(indices, null) ? null : (RetArray<long>)0L);
                Array<T> R = null;
                if (axis == null || s.S.NumberOfDimensions == 0) {
                    R = (Array<T>)func_all(A, (OutArray<long>)I, order, ignoreNaNs);
                } else {
                    while (axis.Value < 0)
                        axis += (int)s.S.NumberOfDimensions;
                    // As in the argmin/argmax helper, the per-axis path passes false instead of
                    // ignoreNaNs, and axis has already been normalized here.
                    R = (Array<T>)func_axis(A, (OutArray<long>)I, axis.Value, false);
                }
                // The computed indices are copied out only when the caller supplied an indices
                // array. The values in R are the return result in both cases.
                if (!object.Equals(indices, null)) {
                    indices.a = (RetArray<long>)I;
                }
                return (RetArray<T>)R;
            }
        }
        #endregion
    }
}
