using System;
using System.ComponentModel;
using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Functions.Builtin;
using ILNumerics.Core.StorageLayer;
namespace ILNumerics {
    public static partial class ExtensionMethods {
        /// <summary>
        /// The static constructor runs the validation once, before any member of this class is
        /// first used.
        /// </summary>
        static ExtensionMethods() {
            /// DON'T ERASE THIS: license checking module, required by licenses. 
            LicenseManager.Validate(typeof(numpy));
        }

        /// <summary>
        /// Returns the single element at an index in 1-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Sequence index</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0) {
            // Every item overload releases A in finally when it is a RetArray, so a temporary
            // passed straight in is freed even when the index check throws. Named arrays are not
            // RetArray and are left untouched.
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // A single index is a sequence index over all elements. GetSeqIndex_NP is used
                // here instead of GetSeqIndex, so the one-index form is resolved differently from
                // the multi-index forms.
                return s.GetValueSeq(s.Size.GetSeqIndex_NP(d0));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in 2-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0, long d1) {
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // Only the last index is wrapped and range-checked here. With S[1] = 4, d1 = -1
                // becomes 3, and d1 = -5 becomes -1 and throws. The other indices go to
                // GetSeqIndex as given.
                if (d1 < 0) d1 += s.S[1]; if (d1 < 0 || d1 >= s.S[1]) throw new IndexOutOfRangeException("Index into dimension 1 exceeds the range of existing elements. Consider using GetValue() instead.");
                return s.GetValueSeq(s.Size.GetSeqIndex(d0, d1));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in 3-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <param name="d2">Index in dimension 2</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0, long d1, long d2) {
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // The last index counts from the end when negative. With S[2] = 3, d2 = -1 selects
                // position 2. Anything still outside 0..S[2]-1 throws before storage is read.
                if (d2 < 0) d2 += s.S[2]; if (d2 < 0 || d2 >= s.S[2]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using GetValue() instead.");
                return s.GetValueSeq(s.Size.GetSeqIndex(d0, d1, d2));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in 4-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <param name="d2">Index in dimension 2</param>
        /// <param name="d3">Index in dimension 3</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0, long d1, long d2, long d3) {
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // A negative d3 is shifted by the length of dimension 3 before the bounds test.
                // The test therefore rejects values below -S[3] and values at or above S[3].
                if (d3 < 0) d3 += s.S[3]; if (d3 < 0 || d3 >= s.S[3]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using GetValue() instead.");
                return s.GetValueSeq(s.Size.GetSeqIndex(d0, d1, d2, d3));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in 5-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <param name="d2">Index in dimension 2</param>
        /// <param name="d3">Index in dimension 3</param>
        /// <param name="d4">Index in dimension 4</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0, long d1, long d2, long d3, long d4) {
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // A negative d4 is shifted by S[4] first. With S[4] = 2, -2 maps to 0 and -3
                // throws.
                if (d4 < 0) d4 += s.S[4]; if (d4 < 0 || d4 >= s.S[4]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using GetValue() instead.");
                return s.GetValueSeq(s.Size.GetSeqIndex(d0, d1, d2, d3, d4));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in 6-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <param name="d2">Index in dimension 2</param>
        /// <param name="d3">Index in dimension 3</param>
        /// <param name="d4">Index in dimension 4</param>
        /// <param name="d5">Index in dimension 5</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0, long d1, long d2, long d3, long d4, long d5) {
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // The last index is wrapped once by S[5]. A value still negative after the shift
                // throws rather than wrapping again.
                if (d5 < 0) d5 += s.S[5]; if (d5 < 0 || d5 >= s.S[5]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using GetValue() instead.");
                return s.GetValueSeq(s.Size.GetSeqIndex(d0, d1, d2, d3, d4, d5));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in 7-d array
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <param name="d2">Index in dimension 2</param>
        /// <param name="d3">Index in dimension 3</param>
        /// <param name="d4">Index in dimension 4</param>
        /// <param name="d5">Index in dimension 5</param>
        /// <param name="d6">Index in dimension 6</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, long d0, long d1, long d2, long d3, long d4, long d5, long d6) {
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // A negative d6 is shifted by S[6] once, then checked against 0..S[6]-1 before
                // lookup.
                if (d6 < 0) d6 += s.S[6]; if (d6 < 0 || d6 >= s.S[6]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using GetValue() instead.");
                return s.GetValueSeq(s.Size.GetSeqIndex(d0, d1, d2, d3, d4, d5, d6));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }
        /// <summary>
        /// Returns the single element at an index in ND-array
        /// <remarks>This function supports vector indexing. If the length of indices equals the ND-array dimensions, the corresponding item is returned.</remarks>
        /// </summary>
        /// <typeparam name="Tin">Element type of the array</typeparam>
        /// <param name="A">Array, data is queried from</param>
        /// <param name="dims">Sequence index or vector n-d index into A</param>
        /// <returns>A scalar element as type Tin</returns>
        public static Tin item<Tin>(this BaseArray<Tin> A, params long[] dims) {
            // One index is treated as a sequence index, several as an n-d index, and none as
            // element 0.
            try {
                var s = (A as ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>).Storage;
                // A null or empty index list reads element 0. This is the scalar-style access for
                // arrays holding one element.
                if (dims == null || dims.Length == 0) return s.GetValue(0);
                // At most 32 indices are accepted, which is the dimension limit named in the
                // message. Longer lists throw before any lookup.
                if (dims.Length > 32)
                    throw new ArgumentException(string.Format("Too many indices. The number of indices may not exceed the maximum number of dimensions ({0}).", 32));
                // A single index takes the same sequence path as the one-index overload, so
                // item(A, 5L) and item(A, new long[] { 5 }) agree.
                if (dims.Length == 1) { return s.GetValueSeq(s.Size.GetSeqIndex_NP(dims[0])); }
                // Two or more indices are passed on unchanged. Here no negative index is shifted
                // by this method, unlike the fixed-arity overloads.
                return s.GetValueSeq(s.Size.GetSeqIndex(dims));
            } finally {
                (A as RetArray<Tin>)?.Release();
            }
        }

        #region Itemset
        /// <summary>
        /// Set the single element of a 2-d array at specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Index in dimension 0</param>
        /// <param name="d1">Index in dimension 1</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, long d1, Tin value) {
            // The explicit cast throws InvalidCastException if A is not this ConcreteArray type.
            // Unlike item, A is never released, since it is the array being updated.
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            // Only d1 is wrapped from the end. With S[1] = 4, d1 = -1 writes column 3, and d1 = 4
            // throws instead of growing the array.
            if (d1 < 0) d1 += s.S[1]; if (d1 < 0 || d1 >= s.S[1]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using SetValue() instead, which supports expansion of the array.");
            // SetValueSeq takes the sequential index of the element.
            s.SetValueSeq(value, s.Size.GetSeqIndex(d0, d1));
        }
        /// <summary>
        /// Set the single element of a 7-d array at the specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Index into dimension 0</param>
        /// <param name="d1">Index into dimension 1</param>
        /// <param name="d2">Index into dimension 2</param>
        /// <param name="d3">Index into dimension 3</param>
        /// <param name="d4">Index into dimension 4</param>
        /// <param name="d5">Index into dimension 5</param>
        /// <param name="d6">Index into dimension 6</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, long d1, long d2, long d3, long d4, long d5, long d6, Tin value) {
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            // The last index is shifted once by S[6] and must then lie in 0..S[6]-1, otherwise
            // nothing is written.
            if (d6 < 0) d6 += s.S[6]; if (d6 < 0 || d6 >= s.S[6]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using SetValue() instead, which supports expansion of the array.");
            s.SetValueSeq(value, s.Size.GetSeqIndex(d0, d1, d2, d3, d4, d5, d6));
        }
        /// <summary>
        /// Set the single element of a 6-d array at the specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Index into dimension 0</param>
        /// <param name="d1">Index into dimension 1</param>
        /// <param name="d2">Index into dimension 2</param>
        /// <param name="d3">Index into dimension 3</param>
        /// <param name="d4">Index into dimension 4</param>
        /// <param name="d5">Index into dimension 5</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, long d1, long d2, long d3, long d4, long d5, Tin value) {
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            // A negative d5 counts from the end of dimension 5. Out-of-range values throw before
            // any write.
            if (d5 < 0) d5 += s.S[5]; if (d5 < 0 || d5 >= s.S[5]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using SetValue() instead, which supports expansion of the array.");
            s.SetValueSeq(value, s.Size.GetSeqIndex(d0, d1, d2, d3, d4, d5));
        }
        /// <summary>
        /// Set the single element of a 5-d array at the specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Index into dimension 0</param>
        /// <param name="d1">Index into dimension 1</param>
        /// <param name="d2">Index into dimension 2</param>
        /// <param name="d3">Index into dimension 3</param>
        /// <param name="d4">Index into dimension 4</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, long d1, long d2, long d3, long d4, Tin value) {
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            // A negative d4 is shifted by S[4]. With S[4] = 3, -3 maps to 0 and -4 throws.
            if (d4 < 0) d4 += s.S[4]; if (d4 < 0 || d4 >= s.S[4]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using SetValue() instead, which supports expansion of the array.");
            s.SetValueSeq(value, s.Size.GetSeqIndex(d0, d1, d2, d3, d4));
        }
        /// <summary>
        /// Set the single element of a 4-d array at the specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Index into dimension 0</param>
        /// <param name="d1">Index into dimension 1</param>
        /// <param name="d2">Index into dimension 2</param>
        /// <param name="d3">Index into dimension 3</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, long d1, long d2, long d3, Tin value) {
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            // The last index is wrapped and checked; the leading indices go to GetSeqIndex as
            // given.
            if (d3 < 0) d3 += s.S[3]; if (d3 < 0 || d3 >= s.S[3]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using SetValue() instead, which supports expansion of the array.");
            // The array keeps its size: out-of-range targets are not added.
            s.SetValueSeq(value, s.Size.GetSeqIndex(d0, d1, d2, d3));
        }
        /// <summary>
        /// Set the single element of a 3-d array at the specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Index into dimension 0</param>
        /// <param name="d1">Index into dimension 1</param>
        /// <param name="d2">Index into dimension 2</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, long d1, long d2, Tin value) {
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            // A negative d2 is shifted once by S[2], then bounds-checked before the write.
            if (d2 < 0) d2 += s.S[2]; if (d2 < 0 || d2 >= s.S[2]) throw new IndexOutOfRangeException("Index into dimension 0 exceeds the range of existing elements. Consider using SetValue() instead, which supports expansion of the array.");
            s.SetValueSeq(value, s.Size.GetSeqIndex(d0, d1, d2));
        }
        /// <summary>
        /// Set the single element of a 1-d array at the specified position.
        /// </summary>
        /// <typeparam name="Tin">Type of the array</typeparam>
        /// <param name="A">Array, will be updated</param>
        /// <param name="d0">Sequence index</param>
        /// <param name="value">Element to insert.</param>
        public static void itemset<Tin>(this Mutable<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>> A, long d0, Tin value) {
            // The one-index form writes by sequence index through GetSeqIndex_NP, matching how
            // item reads with one index.
            var s = ((ConcreteArray<Tin, Array<Tin>, InArray<Tin>, OutArray<Tin>, RetArray<Tin>, Storage<Tin>>)A).Storage;
            s.SetValueSeq(value, s.Size.GetSeqIndex_NP(d0));
        }
        #endregion

        #region astype
        /// <summary>
        /// Each overload pins the source element type so callers name only the target type, as in
        /// A.astype&lt;float&gt;(). All of them forward to the two-parameter version below.
        /// </summary>
        public static RetArray<Tout> astype<Tout>(this BaseArray<double> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<double, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<fcomplex> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<fcomplex, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<complex> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<complex, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<ulong> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<ulong, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<long> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<long, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<int> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<int, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<uint> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<uint, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<short> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<short, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<ushort> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<ushort, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<sbyte> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<sbyte, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<byte> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<byte, Tout>(order);
        public static RetArray<Tout> astype<Tout>(this BaseArray<float> A, StorageOrders? order = null) 
            where Tout : struct 
                => A.astype<float, Tout>(order);
        /// <summary>
        /// Converts A to element type Tout and returns a new array. A null order keeps whatever
        /// storage order the conversion produced. A given order is enforced on the result's storage
        /// before it is returned.
        /// </summary>
        public static RetArray<Tout> astype<Tin, Tout>(this BaseArray<Tin> A, StorageOrders? order = null) 
            where Tin : struct 
            where Tout : struct {
            // The scope wraps the intermediate arrays made during conversion. The result leaves
            // the scope as a RetArray through the return.
            using(Scope.Enter()) {
                var r = (Array<Tout>)MathInternal.convert<Tin, Tout>(A);
                // Without an explicit order, the result's own order is reused, so the following
                // call does not reorder the result.
                if (!order.HasValue) order = r.S.StorageOrder;
                ((ConcreteArray<Tout, Array<Tout>, InArray<Tout>, OutArray<Tout>, RetArray<Tout>, Storage<Tout>>)r).Storage.EnsureStorageOrder(order.GetValueOrDefault(), false);
                return r;
            }
        }
        /// <summary>
        /// Logical arrays are not BaseArray&lt;T&gt; of a struct type like the others, so they get
        /// their own overload that converts from bool.
        /// </summary>
        public static RetArray<Tout> astype<Tout>(this Logical A, StorageOrders? order = null) 
            where Tout : struct {
            using(Scope.Enter()) {
                // Elements are read as bool, so Tout gets the conversion of true and false.
                var r = (Array<Tout>)MathInternal.convert<bool, Tout>(A);
                // A null order is handled as in the generic version: the converted array's current
                // order is kept.
                if (!order.HasValue) order = r.S.StorageOrder;
                ((ConcreteArray<Tout, Array<Tout>, InArray<Tout>, OutArray<Tout>, RetArray<Tout>, Storage<Tout>>)r).Storage.EnsureStorageOrder(order.GetValueOrDefault(), false);
                return r;
            }
        }
        #endregion

    }
}
