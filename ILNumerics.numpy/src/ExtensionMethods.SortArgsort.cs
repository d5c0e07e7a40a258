using System;
using ILNumerics;
using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Functions.Builtin;

namespace ILNumerics
{
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, int axis = -1, bool descending = false)
        {
            var iA = A.Storage;
            // The empty check runs before the axis is normalised. With zero dimensions the loop
            // below would add zero forever, so this return also keeps that loop finite. Empty
            // arrays leave without any error, even when shared.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // A shared storage is rejected before anything is changed, so a failed call leaves A
            // and every array sharing its storage untouched.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // This runs only after the sharing check has passed, and always before the inner loop
            // writes to the data.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // Negative axes are wrapped by adding the dimension count until the value is no longer
            // negative. With 3 dimensions, -1 gives 2 and -4 gives 2, because the count is added
            // twice. Positive values pass through unchanged.
            if (descending)
            {
                // Each element type has its own descending and ascending inner loop. The loop
                // sorts A along the normalised axis, and A itself is the result.
                Core.Functions.Builtin.InnerLoops.SortDesc.UInt64.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.UInt64.Instance.operate(A, axis);
            }
        }

        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, int axis = -1, bool descending = false)
        {
            // This follows the same steps as the ulong overload, with Int32 inner loops. The order
            // of the checks matters in the same way.
            var iA = A.Storage;
            // The loop below only ends because zero-dimension arrays return here first.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // The sharing check comes before Detach, so a rejected call changes nothing.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // Reached only for a non-empty array whose storage is not shared.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // The axis here is already non-negative. With 2 dimensions, -1 becomes 1.
            if (descending)
            {
                Core.Functions.Builtin.InnerLoops.SortDesc.Int32.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.Int32.Instance.operate(A, axis);
            }
        }

        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, int axis = -1, bool descending = false)
        {
            // This follows the same steps as the ulong overload, with UInt32 inner loops.
            var iA = A.Storage;
            // The loop below only ends because zero-dimension arrays return here first.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // A shared storage throws before any data is touched.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // Reached only after both checks have passed.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // With 4 dimensions, the default -1 becomes 3, so the sort runs along the last
            // dimension.
            if (descending)
            {
                Core.Functions.Builtin.InnerLoops.SortDesc.UInt32.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.UInt32.Instance.operate(A, axis);
            }
        }

        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, int axis = -1, bool descending = false)
        {
            // This follows the same steps as the ulong overload, with Int16 inner loops.
            var iA = A.Storage;
            // The loop below only ends because zero-dimension arrays return here first.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // A shared storage throws before any data is touched.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // Reached only after both checks have passed.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // The axis is wrapped by the loop above. With 2 dimensions, -3 becomes 1.
            if (descending)
            {
                Core.Functions.Builtin.InnerLoops.SortDesc.Int16.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.Int16.Instance.operate(A, axis);
            }
        }

        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, int axis = -1, bool descending = false)
        {
            // This follows the same steps as the ulong overload, with UInt16 inner loops.
            var iA = A.Storage;
            // The loop below only ends because zero-dimension arrays return here first.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // A shared storage throws before any data is touched.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // Reached only after both checks have passed.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // The axis is already non-negative when it is passed to the inner loop.
            if (descending)
            {
                Core.Functions.Builtin.InnerLoops.SortDesc.UInt16.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.UInt16.Instance.operate(A, axis);
            }
        }

        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, int axis = -1, bool descending = false)
        {
            // This follows the same steps as the ulong overload, with SByte inner loops.
            var iA = A.Storage;
            // The loop below only ends because zero-dimension arrays return here first.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // A shared storage throws before any data is touched.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // Reached only after both checks have passed.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // The axis is already non-negative when it is passed to the inner loop.
            if (descending)
            {
                Core.Functions.Builtin.InnerLoops.SortDesc.SByte.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.SByte.Instance.operate(A, axis);
            }
        }

        /// <summary>
        /// Sort values of A in place along the given axis.
        /// </summary>
        /// <remarks>
        /// Negative values for axis count backwards from the last dimension (default: last dimension). Empty arrays are left unchanged.
        /// </remarks>
        /// <param name="A">Input array</param>
        /// <param name="axis">Axis of reduction</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        public static void sort(this Mutable<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, int axis = -1, bool descending = false)
        {
            // This follows the same steps as the ulong overload, with Byte inner loops.
            var iA = A.Storage;
            // The loop below only ends because zero-dimension arrays return here first.
            if (iA.S.NumberOfDimensions == 0 || iA.S.NumberOfElements == 0) return;
            // A shared storage throws before any data is touched.
            if (iA.ReferenceCount > 1)
                throw new InvalidOperationException("This array is part of a multi-array set and cannot be altered currently. " +
                                "Try to use the 'C' property to create a shallow copy and operate on the copy instead. " +
                                "Following the ILNumerics function rules commonly prevents from this situation too.");
            // Reached only after both checks have passed.
            iA.Detach(0);

            while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
            
            // The axis is already non-negative when it is passed to the inner loop.
            if (descending)
            {
                Core.Functions.Builtin.InnerLoops.SortDesc.Byte.Instance.operate(A, axis);
            } else {
                Core.Functions.Builtin.InnerLoops.SortAsc.Byte.Instance.operate(A, axis);
            }
        }

        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, int axis = -1, bool descending = false,
            OutArray<double> sorted = null)
        {
            // Local arrays created here belong to this scope. The returned idx leaves it as the
            // RetArray<long> result.
            using (Scope.Enter())
            {
                // Unlike the in-place sort, there is no empty check or sharing check here, because
                // A is only read. The axis loop relies on A having at least one dimension.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // idx starts as a scalar zero and is passed to MathInternal.sort as the index
                // output. Whatever idx holds after that call is what gets returned.
                Array<long> idx = 0;
                // The sorted copy is always computed, even when the caller passed no 'sorted'
                // array.
                Array<double> sortedArr = MathInternal.sort(A, idx, axis, descending);
                // ReferenceEquals tests for null without going through any operator overloads on
                // the array types. A null 'sorted' means the copy is simply dropped.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are 0-based Int64 values along the sorted axis.
                return idx;
            }
        }

        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int axis = -1, bool descending = false, OutArray<fcomplex> sorted = null) {
            // This follows the same steps as the double overload, for fcomplex data. Indices are
            // still long.
            using (Scope.Enter()) {
                // The axis is normalised with the same wrapping loop. With 2 dimensions, -1
                // becomes 1.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // This scalar is passed in as the index output of the sort.
                Array<long> idx = 0;
                // The sorted copy is produced whether or not the caller asked for it.
                Array<fcomplex> sortedArr = MathInternal.sort(A, idx, axis, descending);
                // Null skips the assignment. Any other OutArray receives the sorted copy.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are returned whether or not a sorted copy was requested.
                return idx;
            }
        }

        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int axis = -1, bool descending = false, OutArray<complex> sorted = null) {
            // This follows the same steps as the double overload, for complex data.
            using (Scope.Enter()) {
                // The axis is normalised with the same wrapping loop.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // This scalar is passed in as the index output of the sort.
                Array<long> idx = 0;
                // The sorted copy is produced whether or not the caller asked for it.
                Array<complex> sortedArr = MathInternal.sort(A, idx, axis, descending);

                // Null skips the assignment. Any other OutArray receives the sorted copy.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are returned whether or not a sorted copy was requested.
                return idx;
            }
        }

        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, int axis = -1, bool descending = false,
            OutArray<float> sorted = null)
        {
            // This follows the same steps as the double overload, for float data.
            using (Scope.Enter())
            {
                // The axis is normalised with the same wrapping loop.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // This scalar is passed in as the index output of the sort.
                Array<long> idx = 0;
                // The sorted copy is produced whether or not the caller asked for it.
                Array<float> sortedArr = MathInternal.sort(A, idx, axis, descending);
                // Null skips the assignment. Any other OutArray receives the sorted copy.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are returned whether or not a sorted copy was requested.
                return idx;
            }
        }


        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, int axis = -1, bool descending = false,
            OutArray<long> sorted = null)
        {
            // This follows the same steps as the double overload. Here the data and the indices
            // share the element type long.
            using (Scope.Enter())
            {
                // The axis is normalised with the same wrapping loop.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // idx holds the index output, while sortedArr holds the sorted values, so the two
                // long arrays must not be mixed up.
                Array<long> idx = 0;
                // The sorted copy is produced whether or not the caller asked for it.
                Array<long> sortedArr = MathInternal.sort(A, idx, axis, descending);
                // Null skips the assignment. Any other OutArray receives the sorted copy.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are returned whether or not a sorted copy was requested.
                return idx;
            }
        }


        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, int axis = -1, bool descending = false,
            OutArray<ulong> sorted = null)
        {
            // This follows the same steps as the double overload, for ulong data.
            using (Scope.Enter())
            {
                // The axis is normalised with the same wrapping loop.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // This scalar is passed in as the index output of the sort.
                Array<long> idx = 0;
                // The sorted copy is produced whether or not the caller asked for it.
                Array<ulong> sortedArr = MathInternal.sort(A, idx, axis, descending);
                // Null skips the assignment. Any other OutArray receives the sorted copy.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are returned whether or not a sorted copy was requested.
                return idx;
            }
        }

        
        ///<summary>
        /// Sorts the elements of A along the given axis and returns the (0-based) indices defining the sort order 
        /// and, optionally, a sorted copy.
        ///</summary> 
        /// <param name="A">Input array containing values to be sorted.</param>
        /// <param name="axis">Scalar defining the axis to operate along. All data is sorted along this dimension.</param>
        /// <param name="descending">Sort to descending order (ascending: false (default) )</param>
        /// <param name="sorted">OPTIONAL. An array to receive the sorted copy (of size(size(A))), containing the 
        /// elements of A along the sorted dimension. At call time, set 'sorted' to some value other than 
        /// null in order to actually return the sorted data. To ignore the result, either deliver a simple 
        /// numeric zero (0) or explicitly null.</param>
        /// <returns>Argsort indices mapping A[indices...] to sorted (if 'sorted' is passed)</returns>
        /// <remarks>The indices are returned as Int64 values. Negative values for axis count 
        /// backwards from the last dimension (default: last dimension).
        /// </remarks>
        public static RetArray<long> argsort(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, int axis = -1, bool descending = false,
            OutArray<int> sorted = null)
        {
            // This follows the same steps as the double overload, for int data. The indices are
            // long even though the data is int.
            using (Scope.Enter())
            {
                // The axis is normalised with the same wrapping loop.
                var iA = A.Storage;
                while (axis < 0) axis += (int) iA.S.NumberOfDimensions;
                
                // This scalar is passed in as the index output of the sort.
                Array<long> idx = 0;
                // The sorted copy is produced whether or not the caller asked for it.
                Array<int> sortedArr = MathInternal.sort(A, idx, axis, descending);
                // Null skips the assignment. Any other OutArray receives the sorted copy.
                if (!ReferenceEquals(sorted, null)) sorted.a = sortedArr;
                // The indices are returned whether or not a sorted copy was requested.
                return idx;
            }
        }
    }
}
