using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;

using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Functions.Builtin.InnerLoops;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Functions.Builtin;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics {
    public static partial class ExtensionMethods {
        #region fill
        /// <summary>
        /// Fill the full array with a constant value
        /// </summary>
        /// <example>
        /// <code language="cs">
        /// class Foo { 
        ///    static void Main() { 
        ///        Array&lt;double> a = ILMath.zeros(10,10);
        ///        a.fill(125);
        ///        Console.WriteLine(a);
        ///    } 
        /// } 
        /// </code>
        /// </example>
        /// <typeparam name="LocalT">The actual ILNumerics array type </typeparam>
        /// <typeparam name="InT">Immutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="OutT">Mutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="RetT">The array type to be used for return values in ILMath functions</typeparam>
        /// <typeparam name="StorageT">The storage type of the array. Defines memory management and computational kernels.</typeparam>
        /// <param name="A">The array to be modified. The element count is not changed.</param>
        /// <param name="scalar">The constant value to use</param>
        public static void fill<T1, LocalT, InT, OutT, RetT, StorageT>(
            this Mutable<T1, LocalT, InT, OutT, RetT, StorageT> A,
            T1 scalar)
            where LocalT : Mutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T1, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T1, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T1, LocalT, InT, OutT, RetT, StorageT>, new() {
            // nothing to do for empty storages
            if (A.Storage.Size.NumberOfElements == 0) return;

            // throw an exception if non-private data is addressed 
            if (A.Storage.ReferenceCount > 1)
                throw new InvalidOperationException("This array is currently part of a multi-array set and annot be altered. Consult the documentation in order to learn how to follow the ILNumerics function rules!");
            // if A's data are shared: duplicate and allow for changes. This preserves the user's management of lifetimes.
            if (A.Storage.m_handles.ReferenceCount > 1)
                A.Storage.Detach();
            // operation is speced in terms of storage offsets
            var storage = BaseStorage<T1, LocalT, InT, OutT, RetT, StorageT>.Create(scalar);
            // The scalar storage is applied to the whole index range, so every element of A
            // receives the same value; the element count and shape stay unchanged. Earlier checks
            // make A's storage private first: a storage shared by several arrays is refused, and
            // shared memory handles are detached so other arrays keep their data.
            A.Storage.SetRange(storage, Globals.ellipsis);
        }
        #endregion fill


        #region flatten

        /// <summary>
        /// Flattens a base array unconditionally to a one row vector, h. -&gt; [1 x numel(a)]
        /// </summary>
        /// <example>
        /// <code language="cs">
        /// class Foo {
        ///    static void Main() {
        ///         Array&lt;double> A = ILMath.rand(2,3,4);
        ///         Array&lt;double> B = A.flatten();
        ///         Console.WriteLine(A);
        ///    } 
        /// } 
        /// </code>
        /// </example>
        /// <typeparam name="T1">The element type</typeparam>
        /// <param name="A">The array</param>
        /// <param name="order">The flattening order. That is the dimensional indices are traversed in the provided order.<para>Defaults to column major (Fortran-order)</para></param>
        /// <returns>A flattened array. References A and its memory.</returns>
        [FeatureExtension(Feature.Numpy)]
        public static RetArray<T1> flatten<T1>(this BaseArray<T1> A, StorageOrders order = StorageOrders.ColumnMajor) {
            // Reshape with -1 lets the element count determine the single length, so a 2x3x4 array
            // gives 24 elements. The result references A's memory rather than copying it. The cast
            // yields null for arrays not of this concrete shape, which leads to a
            // NullReferenceException here.
            return (A as ConcreteArray<T1, Array<T1>, InArray<T1>, OutArray<T1>, RetArray<T1>, Storage<T1>>).Reshape(-1L, order);
        }

        /// <summary>
        /// Flattens a base array unconditionally to a one row vector, h. -> [1 x numel(a)]
        /// </summary>
        /// <typeparam name="T1">The element type</typeparam>
        /// <param name="A">The array</param>
        /// <param name="order">The flattening order. That is the dimensional indices are traversed in the provided order.<para>Defaults to column major (Fortran-order)</para></param>
        /// <returns>A flattened array. References A and its memory.</returns>        
        [FeatureExtension(Feature.Numpy)]
        public static RetLogical flatten(this BaseArray<bool> A, StorageOrders order = StorageOrders.ColumnMajor) {
            // Logical arrays have their own concrete types, so the generic overload's cast would
            // fail for them; this overload applies the same -1 reshape to the logical storage
            // types.
            return (A as ConcreteArray<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>).Reshape(-1L, order);
        }

        /// <summary>
        /// Flattens a base array. Harmonization overload to ease implementation of harmonized functions requesting a ravel() 
        /// </summary>
        /// <typeparam name="T1">The element type</typeparam>
        /// <param name="A">The array</param>
        /// <param name="order">The flattening order. That is the dimensional indices are traversed in the provided order.<para>Defaults to column major (Fortran-order)</para></param>
        /// <returns>A flattened array. References A and its memory.</returns>
        [FeatureExtension(Feature.Numpy)]
        public static RetArray<T1> ravel<T1>(this BaseArray<T1> A, StorageOrders order = StorageOrders.ColumnMajor) {
            // Same result as flatten, including the shared memory with A; it exists so that code
            // expecting ravel() can be written the same way as the library it mirrors.
            return flatten<T1>(A, order);
        }
        #endregion flatten


        #region real
        /// <summary>
        /// Return the real part of the complex argument. 
        /// </summary>
        /// <param name="A">Input array.</param>
        /// <returns>The real component of the complex argument.</returns>
        [FeatureExtension(Feature.Numpy)]
        public static RetArray<double> real(this BaseArray<complex> A) {
            // The result is a new double array with A's shape, holding only the real components.
            return MathInternal.real(A);
        }
        /// <summary>
        /// Return the real part of the complex argument. 
        /// </summary>
        /// <param name="A">Input array.</param>
        /// <returns>The real component of the complex argument.</returns>
        [FeatureExtension(Feature.Numpy)]
        public static RetArray<float> real(this BaseArray<fcomplex> A) {
            // Single-precision complex input gives a float result of the same shape.
            return MathInternal.real(A);
        }
        #endregion

        #region imag
        /// <summary>
        /// Return the imaginary part of the complex argument. 
        /// </summary>
        /// <param name="A">Input array.</param>
        /// <returns>The imaginary component of the complex argument.</returns>
        [FeatureExtension(Feature.Numpy)]
        public static RetArray<double> imag(this BaseArray<complex> A) {
            // The result is a new double array with A's shape, holding only the imaginary
            // components.
            return MathInternal.imag(A);
        }
        /// <summary>
        /// Return the imaginary part of the complex argument. 
        /// </summary>
        /// <param name="A">Input array.</param>
        /// <returns>The imaginary component of the complex argument.</returns>
        [FeatureExtension(Feature.Numpy)]
        public static RetArray<float> imag(this BaseArray<fcomplex> A) {
            // Single-precision complex input gives a float result of the same shape.
            return MathInternal.imag(A);
        }

        #endregion

        #region resize
        /// <summary>
        /// Change the shape and size of an array in-place
        /// </summary>
        /// <remarks>
        /// <para>
        /// <c>Zero-padding</c> or <c>Truncation</c> is performed according to the required size alteration.
        /// </para>
        /// <para>
        /// If the underlying memory is too small to hold the requested new size,
        /// new memory is acquired from the <b>Default Device</b> (<see cref="ILNumerics.Core.DeviceManagement.DeviceManager"/>). 
        /// </para></remarks>
        /// <example>
        /// Changes the layout of <paramref name="A"/>
        /// <code language="cs">
        /// class Foo {
        ///    static void Main() { 
        ///        Array&lt;double> A = ILMath.array(new double[] {1,2,3,4,5,6,7,8,9}).reshape(3,3);
        ///        Console.WriteLine(A); 
        ///        A.resize((InArray&lt;long>)new long[]{2,3});
        ///        Console.WriteLine(A);
        ///    } 
        /// } 
        /// </code>
        /// </example>
        /// <typeparam name="T1">Type of the array elements</typeparam>
        /// <typeparam name="LocalT">The actual ILNumerics array type </typeparam>
        /// <typeparam name="InT">Immutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="OutT">Mutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="RetT">The array type to be used for return values in ILMath functions</typeparam>
        /// <typeparam name="StorageT">The storage type of the array. Defines memory management and computational kernels.</typeparam>
        /// <param name="A">The array.  The resize operation is performed in-place.</param>
        /// <param name="size">New size (dimensions) to set</param>
        [SecuritySafeCritical]
        [FeatureExtension(Feature.Numpy)]
        public static void resize<T1,LocalT,InT,OutT,RetT,StorageT> (
            this Mutable<T1,LocalT,InT,OutT,RetT,StorageT> A,
            InArray<long> size)
            where LocalT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where InT : Immutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where OutT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where RetT : ConcreteRetArray<T1,LocalT,InT,OutT,RetT,StorageT> 
                where StorageT : BaseStorage<T1,LocalT,InT,OutT,RetT,StorageT>, new() {
            // Entering a scope for size ties its lifetime to this call, so a temporary size
            // argument is released when the block ends.
            using (Scope.Enter(size)) {
                // All work below alters this storage object in place; A keeps referencing it, so
                // no new array is produced.
                StorageT storage = A.Storage;
                // check storage order
                if (storage.Size.StorageOrder != StorageOrders.ColumnMajor &&
                    storage.Size.StorageOrder != StorageOrders.RowMajor) {
                    // Only plain row or column major layouts are accepted, because the copy below
                    // moves a contiguous block of bytes from offset zero.
                    throw new InvalidOperationException("The resize() function requires the array element to be stored in either one of: row major (C-style) or column major (Fortran style).");
                }
                // The null check comes after the storage order check, so an array with another
                // layout reports that error even when size is null.
                if (Object.Equals(size, null)) throw new ArgumentException("The size parameter may not be null.");
                // Thirty-two matches the largest number of dimensions a size descriptor can hold.
                if (size.Size.NumberOfElements > 32) throw new ArgumentException(string.Format("The size parameter cannot have more elements than {0} ({1}).", "MaxNumberOfDimensions", 32));

                // calculate number of elements required
                long count = 1; foreach (long e in size) count *= e;

                // Sharing memory among multiple array sizes is always a source of possible bugs,
                // e.g. stemming from inadvertadly changing the A.Size instance ... just disallow shared memory.
                if (storage.ReferenceCount > 1) {
                    // Resizing changes the storage's size object and may swap its memory, which
                    // every array sharing this storage would see; only a storage referenced once
                    // may continue. The element count has already been computed before this check,
                    // as the product of all entries, so an empty size yields a count of 1.
                    throw new InvalidOperationException("This array is part of a shared array set and cannot be changed. Following the ILNumerics function rules should prevent from situations like this.");
                }

                // if data need to be increased: replace internal memory handle by a big one
                if ((ulong)(count * BaseStorage<T1, Array<T1>, InArray<T1>, OutArray<T1>, RetArray<T1>,Storage<T1>>.SizeOfT) > storage.m_handles[0].Length.ToUInt64()) {
                    // create a new memory handle of the required size
                    MemoryHandle h = DeviceManager.GetDevice().New<T1>(
                        (UInt64)count * BaseStorage<T1, Array<T1>, InArray<T1>, OutArray<T1>, RetArray<T1>, Storage<T1>>.SizeOfT, true);

                    // copy the existing data, release the old memory, set the size and continue
                    storage.m_handles[0].CopyTo(0, h, 0, 0, new IntPtr(storage.Size.NumberOfElements * BaseStorage<T1, Array<T1>, InArray<T1>, OutArray<T1>, RetArray<T1>, Storage<T1>>.SizeOfT));
                    // The old handle set is released only after its data have been copied, since
                    // the copy reads from it. The copy covers the old element count in bytes: for
                    // 9 doubles that is 72 bytes into a handle of count times 8 bytes. Existing
                    // elements therefore keep their linear positions, and the request flag of the
                    // new allocation governs the content of the added region.
                    storage.m_handles.Release();
                    // A fresh handle set is created because the old one was released; its single
                    // slot then receives the new handle.
                    storage.m_handles = CountableArray.Create(); // release single handle bound by construction
                    // The new handle becomes the only memory of the storage. When the current
                    // memory is already large enough, this branch is skipped and the buffer is
                    // kept, so shrinking never reallocates.
                    storage.m_handles[0] = h;
                }

                // finally, adjust the size parameter
                if (size.IsEmpty) storage.Size.SetScalar(storage.Size.BaseOffset, (uint)Math.Max(0u,Settings.MinNumberOfArrayDimensions));
                else storage.Size.SetAll(size, storage.Size.StorageOrder);
            }
        }

        #endregion resize

        #region squeeze
        /// <summary>
        /// Remove trailing (trivial) singleton dimensions of a base array.
        /// <para>In case more than one dimensions can be removed (because more than one is singleton) and <paramref name="axes"/> is empty or null, all trailing singleton dimensions are removed.</para>
        /// <para>In case <paramref name="axes"/> is provided, the method removes only the provided dimensions from <paramref name="A"/></para>
        /// <para>
        /// Note that the operation is <b>in-place</b>!
        /// </para>
        /// </summary>
        /// <remarks>IMPORTANT NOTE: Although we aim for close behavior on this as NumPy's function, the ILNumerics sematics
        /// may differ marginally. Please refer to NumPy's documetation as well!</remarks>
        /// <typeparam name="T1">The element type</typeparam>
        /// <typeparam name="LocalT">The actual ILNumerics array type </typeparam>
        /// <typeparam name="InT">Immutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="OutT">Mutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="RetT">The array type to be used for return values in ILMath functions</typeparam>
        /// <typeparam name="StorageT">The storage type of the array. Defines memory management and computational kernels.</typeparam>
        /// <param name="A">The A for which to remove trailing singleton dimensions. The array's size is modified accordingly</param>
        /// <param name="axes">The axes to squeeze out</param>
        [FeatureExtension(Feature.Numpy)]
        public static void squeeze<T1,LocalT,InT,OutT,RetT,StorageT>(
            this Mutable<T1,LocalT,InT,OutT,RetT,StorageT> A,
            InArray<long> axes = null)
            where LocalT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where InT : Immutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where OutT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where RetT : ConcreteRetArray<T1,LocalT,InT,OutT,RetT,StorageT> 
                where StorageT : BaseStorage<T1,LocalT,InT,OutT,RetT,StorageT>, new() {
            // The scope releases a temporary axes argument when the block ends.
            using (Scope.Enter(axes)) {
                // An array without dimensions has nothing to squeeze, so any axes argument is
                // ignored.
                if (A.S.NumberOfDimensions == 0) return;

                // sort the axes argument to facilitate removing in ascending order (sizes object would do it anyhow)
                // for each axis: check if singleton
                Array<long> axesSorted = MathInternal.sort(object.Equals(axes, null) || axes.IsEmpty ?
                    MathInternal.find(A.shape == 1).T :
                    axes[Globals.full], -1, true);
                // With no axes given, every dimension of length 1 is selected. The chosen axes are
                // sorted in descending order, so that removing one dimension never shifts the
                // index of a dimension still waiting to be removed; for a 3x1x1 array the axes 2
                // and 1 are removed in that order. Negative axis values are rejected here rather
                // than counted from the end.
                if ((bool)MathInternal.anyall(axesSorted < 0)) {
                    throw new IndexOutOfRangeException("The 'axes' argument does not support negative indices!");
                }
                // Every requested axis must have length 1; removing a dimension of any other
                // length would change the element count.
                if ((bool)MathInternal.anyall(A.shape[axesSorted] != 1)) {
                    throw new ArgumentException("Invalid axes argument. All dimension indices provided must reference non-virtual, singleton dimensions only!");
                }
                // The reference count check comes after argument validation, so invalid axes are
                // reported first; removing dimensions changes the size object, which other arrays
                // sharing it would also see.
                if (A.ReferenceCount > 1)
                    throw new InvalidOperationException("This array is currently part of a multi-array set and cannot change. Provide a copy instead! Following the ILNumerics function rules commonly prevents from this issue.");

                // Only the size descriptor is changed here; the element memory stays untouched,
                // which is why the storage must not be modified in this method.
                foreach (long n in axesSorted) A.S.RemoveDimension((uint)n);

                // It is NOT allowed to mess around with the A's storage here!
            }
        }
        #endregion

        #region put
        /// <summary>
        /// Replaces specified elements of an array with given values.
        /// </summary>
        /// <param name="indices">Target indices, interpreted as integers.</param>
        /// <param name="values">Values to place at target indices. If indices is shorter than v, v is repeated as needed.</param>
        /// <param name="mode">Specifies how out-of-bounds indices will behave. 'throw' - raise an error (default); 'wrap' - wrap around ; 'clip' - clip to the range. In 'clip' mode, negative indices are interpreted as zero.</param>
        /// <example>
        /// <code language="cs">
        /// using System; 
        /// using ILNumerics; 
        /// using ILNumerics.Core.Arrays; 
        /// 
        /// class Foo { 
        /// 
        ///    static void Main() { 
        ///        {
        /// Array&lt;double> a = ILMath.arange(5);
        /// a.put(ILMath.array(new int[] { 0, 2},1),ILMath.array(new int[] { -44, -55, -55}));
        /// Console.WriteLine(a);
        /// }
        /// {
        /// Array&lt;double> a = ILMath.arange(5);
        /// a.put(ILMath.array(new int[] { 0, 2},1),null, PutModes.Clip);
        /// Console.WriteLine(a);
        /// }
        ///    } 
        /// } 
        /// </code>
        /// returns<br />
        /// [-55,   1, -44,   3,   4]<br />
        /// [0,   1, 0,   3,   4]
        /// </example>
        /// <remarks>
        /// For any index set larger then the number of entries in <paramref name="values"/>, 
        /// <paramref name="values"/> is repeated as necessary.
        /// </remarks>
        public static void put<T1,LocalT,InT,OutT,RetT,StorageT, IndT>(
            this Mutable<T1,LocalT,InT,OutT,RetT,StorageT> A, BaseArray<IndT> indices,
            InArray<T1> values, PutModes mode = PutModes.Raise) 
            where T1 : struct
            where LocalT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where InT : Immutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where OutT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where RetT : ConcreteRetArray<T1,LocalT,InT,OutT,RetT,StorageT> 
                where StorageT : BaseStorage<T1,LocalT,InT,OutT,RetT,StorageT>, new() 
                where IndT : struct, IConvertible {
            // The work is delegated in full, including index conversion, repetition of values and
            // the handling given by mode for out-of-range indices.
            numpyInternal.put(A, indices, values, mode);
            return;
        }

        #endregion put

        #region repeat
        /// <summary>
        /// Repeat elements of an array
        /// </summary>
        /// <typeparam name="T1">Element type</typeparam>
        /// <typeparam name="LocalT">The actual ILNumerics array type </typeparam>
        /// <typeparam name="InT">Immutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="OutT">Mutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="RetT">The array type to be used for return values in ILMath functions</typeparam>
        /// <typeparam name="StorageT">The storage type of the array. Defines memory management and computational kernels.</typeparam>
        /// <typeparam name="IndT">an integer type</typeparam>
        /// <param name="A">The array to repeat</param>
        /// <param name="repeats">The number of repetitions.</param>
        /// <param name="axis">The axis along repeat elements of A.</param>
        /// <example>
        /// <code language="cs">
        /// Array&lt;double> A = ILMath.array(new int[] { 1, 2, 1, 1, 1, 2, 4, 1, 3, 4 },2,5);
        /// 
        /// A.repeat(3);              // result is: 1 1 1 2 2 2 3 4 4 5
        /// A.repeat(2,1);            // result is: 1 1 2 2 3 3 4 4 5 5 6 6 7 8 8 10 10
        /// 
        /// Array&lt;double> x = new Array&lt;double>(new double[] { 1, 2, 3, 4, 5, 6 },2,3);
        /// x.repeat((InArray&lt;double>)new double[] { 3, 2, 1, 2, 3, 4 });           // result is:  1   2   2   3   4   5   6   6   6   6
        /// x.repeat((InArray&lt;double>)(new double[] { 3, 2, 1, 2, 3, 4 }),1);      // result is:  1   1   1   2   3   4   5   5   6   6   6   6 
        /// </code>
        /// </example>
        [FeatureExtension(Feature.Numpy)]
        public static RetT repeat<T1, LocalT, InT, OutT, RetT, StorageT, IndT>(
            this ConcreteArray<T1, LocalT, InT, OutT, RetT, StorageT> A, BaseArray<IndT> repeats, uint? axis = null) 
            where T1 : struct
            where LocalT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where InT : Immutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where OutT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where RetT : ConcreteRetArray<T1,LocalT,InT,OutT,RetT,StorageT> 
                where StorageT : BaseStorage<T1,LocalT,InT,OutT,RetT,StorageT>, new()
                where IndT : struct, IConvertible {
            // The work is delegated in full; a null axis leads to repeating along the flattened
            // array, as the examples show with their vector results.
            return numpyInternal.repeat(A, repeats, axis);
        }
        /// <summary>
        /// Repeat elements of an array
        /// </summary>
        /// <typeparam name="T1">Element type</typeparam>
        /// <typeparam name="LocalT">The actual ILNumerics array type </typeparam>
        /// <typeparam name="InT">Immutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="OutT">Mutable array type of the ILNumerics array used for parameter passing</typeparam>
        /// <typeparam name="RetT">The array type to be used for return values in ILMath functions</typeparam>
        /// <typeparam name="StorageT">The storage type of the array. Defines memory management and computational kernels.</typeparam>
        /// <param name="A">The array to repeat</param>
        /// <param name="repeats">The number of repetitions.</param>
        /// <param name="axis">The axis along repeat elements of A.</param>
        /// <example>
        /// <code language="cs">
        /// Array&lt;double> A = ILMath.array(new int[] { 1, 2, 1, 1, 1, 2, 4, 1, 3, 4 },2,5);
        /// 
        /// A.repeat(3);              // result is: 1 1 1 2 2 2 3 4 4 5
        /// A.repeat(2,1);            // result is: 1 1 2 2 3 3 4 4 5 5 6 6 7 8 8 10 10
        /// 
        /// Array&lt;double> x = new Array&lt;double>(new double[] { 1, 2, 3, 4, 5, 6 },2,3);
        /// x.repeat((InArray&lt;double>)new double[] { 3, 2, 1, 2, 3, 4 });           // result is:  1   2   2   3   4   5   6   6   6   6
        /// x.repeat((InArray&lt;double>)(new double[] { 3, 2, 1, 2, 3, 4 }),1);      // result is:  1   1   1   2   3   4   5   5   6   6   6   6 
        /// </code>
        /// </example>
        [FeatureExtension(Feature.Numpy)]
        public static RetT repeat<T1, LocalT, InT, OutT, RetT, StorageT>(
            this ConcreteArray<T1, LocalT, InT, OutT, RetT, StorageT> A, long repeats, uint? axis = null) 
            where T1 : struct
            where LocalT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where InT : Immutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where OutT : Mutable<T1,LocalT,InT,OutT,RetT,StorageT> 
                where RetT : ConcreteRetArray<T1,LocalT,InT,OutT,RetT,StorageT> 
                where StorageT : BaseStorage<T1,LocalT,InT,OutT,RetT,StorageT>, new() {
            // The scalar count is wrapped into a one-element long array so that the same delegated
            // method handles a single count and a count per element.
            return numpyInternal.repeat(
                A,
                Storage<long>.Create(repeats, 1u).RetArray, axis);
        }
        #endregion  repeat

        #region sort
        /// <summary>
        /// Sorts elements ascending. This funciton works in-place. Data are modified. 
        /// <para>Note: if the data in question are already sorted, the memory layout is rearranged 
        /// in a specific, more optimal way.</para>
        /// <para>See remarks for additional information on memory management of this function.</para>
        /// </summary>
        /// <param name="A">The array to sort</param>
        /// <param name="axis">Zero based index of the dimension, along which to operate. Negative values are counted reversly, e.g. -1 is the last dimension.</param>
        /// <param name="descending">if true, the elements are sorted in descending order</param>
        /// <remarks>
        /// <para><seealso cref="ILMath.sort"/> for additional information on the managed memory layout.</para>
        /// </remarks>
        [FeatureExtension(Feature.Numpy)]
        public static void sort(this Mutable<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, int axis = -1, bool descending = false) {
            // The remaining overloads for other element types follow exactly the same steps and
            // differ only in the kernel used.
            Storage<double> storage = A.Storage;
            // trivial
            if (storage.S.NumberOfDimensions == 0 || storage.S.NumberOfElements == 0)
                return;
            // throw an exception if non-private data is addressed 
            if (storage.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. Try to use the 'C' property to create a shallow copy and operate on the copy instead. Following the ILNumerics function rules commonly prevents from this situation too.");
            // A storage that is referenced by more than one array was rejected above. Detaching
            // still copies memory handles that are shared with other storages, so the sort kernel
            // never changes data seen by another array.
            storage.Detach(); // ==> storage.ReferenceCount = 1: has no effect!
            
            // normalize axis argument
            while (axis < 0) axis += (int)storage.S.NumberOfDimensions;
            
            // The loop adds the number of dimensions until the axis is non-negative, so -1 selects
            // the last axis and -4 on a 3-dimensional array selects axis 2. Positive values are
            // passed on without a range check.
            if (descending) { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortDesc.Double.Instance.operate(A, axis);
            } else { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortAsc.Double.Instance.operate(A, axis);
            }
        }
        /// <summary>
        /// Same steps as the double overload, using the single-precision complex kernels.
        /// </summary>
        [FeatureExtension(Feature.Numpy)]
        public static void sort(this Mutable<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int axis = -1, bool descending = false) {
            // Empty and dimensionless arrays return early, before any check of sharing.
            Storage<fcomplex> storage = A.Storage;
            // trivial
            if (storage.S.NumberOfDimensions == 0 || storage.S.NumberOfElements == 0)
                return;
            // throw an exception if non-private data is addressed 
            if (storage.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. Try to use the 'C' property to create a shallow copy and operate on the copy instead. Following the ILNumerics function rules commonly prevents from this situation too.");
            // Shared memory handles are detached so the sort stays private to this array.
            storage.Detach(); // ==> storage.ReferenceCount = 1: has no effect!
            
            // normalize axis argument
            while (axis < 0) axis += (int)storage.S.NumberOfDimensions;
            
            // The axis was normalized above to a non-negative value before it reaches the kernel.
            if (descending) { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortDesc.FComplex.Instance.operate(A, axis);
            } else { 
                // outer loop operation: sort each line along DimX 
                 Core.Functions.Builtin.InnerLoops.SortAsc.FComplex.Instance.operate(A, axis);
            }
        }
        /// <summary>
        /// Same steps as the double overload, using the double-precision complex kernels.
        /// </summary>
        [FeatureExtension(Feature.Numpy)]
        public static void sort(this Mutable<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int axis = -1, bool descending = false) {
            // Empty and dimensionless arrays return early, before any check of sharing.
            Storage<complex> storage = A.Storage;
            // trivial
            if (storage.S.NumberOfDimensions == 0 || storage.S.NumberOfElements == 0)
                return;
            // throw an exception if non-private data is addressed 
            if (storage.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. Try to use the 'C' property to create a shallow copy and operate on the copy instead. Following the ILNumerics function rules commonly prevents from this situation too.");
            // Shared memory handles are detached so the sort stays private to this array.
            storage.Detach(); // ==> storage.ReferenceCount = 1: has no effect!
            
            // normalize axis argument
            while (axis < 0) axis += (int)storage.S.NumberOfDimensions;
            
            // The axis was normalized above to a non-negative value before it reaches the kernel.
            if (descending) { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortDesc.Complex.Instance.operate(A, axis);
            } else { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortAsc.Complex.Instance.operate(A, axis);
            }
        }
        /// <summary>
        /// Same steps as the double overload, using the float kernels.
        /// </summary>
        [FeatureExtension(Feature.Numpy)]
        public static void sort(this Mutable<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, int axis = -1, bool descending = false) {
            // Empty and dimensionless arrays return early, before any check of sharing.
            Storage<float> storage = A.Storage;
            // trivial
            if (storage.S.NumberOfDimensions == 0 || storage.S.NumberOfElements == 0)
                return;
            // throw an exception if non-private data is addressed 
            if (storage.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. Try to use the 'C' property to create a shallow copy and operate on the copy instead. Following the ILNumerics function rules commonly prevents from this situation too.");
            // Shared memory handles are detached so the sort stays private to this array.
            storage.Detach(); // ==> storage.ReferenceCount = 1: has no effect!
            
            // normalize axis argument
            while (axis < 0) axis += (int)storage.S.NumberOfDimensions;
            
            // The axis was normalized above to a non-negative value before it reaches the kernel.
            if (descending) { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortDesc.Single.Instance.operate(A, axis);
            } else { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortAsc.Single.Instance.operate(A, axis);
            }
        }
        /// <summary>
        /// Same steps as the double overload, using the 64-bit integer kernels.
        /// </summary>
        [FeatureExtension(Feature.Numpy)]
        public static void sort(this Mutable<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, int axis = -1, bool descending = false) {
            // Empty and dimensionless arrays return early, before any check of sharing.
            Storage<long> storage = A.Storage;
            // trivial
            if (storage.S.NumberOfDimensions == 0 || storage.S.NumberOfElements == 0)
                return;
            // throw an exception if non-private data is addressed 
            if (storage.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. Try to use the 'C' property to create a shallow copy and operate on the copy instead. Following the ILNumerics function rules commonly prevents from this situation too.");
            // Shared memory handles are detached so the sort stays private to this array.
            storage.Detach(); // ==> storage.ReferenceCount = 1: has no effect!
            
            // normalize axis argument
            while (axis < 0) axis += (int)storage.S.NumberOfDimensions;
            
            // The axis was normalized above to a non-negative value before it reaches the kernel.
            if (descending) { 
                // outer loop operation: sort each line along DimX 
                Core.Functions.Builtin.InnerLoops.SortDesc.Int64.Instance.operate(A, axis);
            } else { 
                // outer loop operation: sort each line along DimX 
                 Core.Functions.Builtin.InnerLoops.SortAsc.Int64.Instance.operate(A, axis);
            }
        }
        #endregion


    }
}
