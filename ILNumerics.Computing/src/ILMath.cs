using System;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    /// <summary>
    /// The array functions: creation, tests, element-wise functions, reductions and linear algebra.
    /// </summary>
    public static partial class ILMath
    {
        #region creation
        /// <summary>An empty array, for a class member that is assigned later.</summary>
        public static Array<T> localMember<T>() => empty<T>();

        public static RetArray<double> empty() => empty<double>();
        public static RetArray<double> empty(Size size) => empty<double>(size);
        public static RetArray<double> empty(long d0, long d1) => empty<double>(new Size(d0, d1));
        public static RetArray<T> empty<T>(long d0, long d1) => empty<T>(new Size(d0, d1));
        /// <summary>An array with 0 x 0 elements.</summary>
        public static RetArray<T> empty<T>() => empty<T>(new Size(0, 0));
        /// <summary>An array of the given size (its elements are zero).</summary>
        public static RetArray<T> empty<T>(Size size, StorageOrders order = StorageOrders.ColumnMajor) => create<T>(dims(size), order);

        /// <summary>A column of n zeros.</summary>
        public static RetArray<double> zeros(long n) => zeros<double>(n);
        public static RetArray<double> zeros(long d0, long d1) => zeros<double>(d0, d1);
        public static RetArray<double> zeros(Size size) => zeros<double>(size);
        public static RetArray<T> zeros<T>(long n) => create<T>(new[] { n, 1 });
        public static RetArray<T> zeros<T>(long d0, long d1) => create<T>(new[] { d0, d1 });
        public static RetArray<T> zeros<T>(Size size) => create<T>(dims(size));

        /// <summary>A column of n ones.</summary>
        public static RetArray<double> ones(long n) => ones<double>(n);
        public static RetArray<T> ones<T>(long n) => array((T)Convert.ChangeType(1, typeof(T)), n, 1);

        /// <summary>The identity matrix (ones on the main diagonal).</summary>
        public static RetArray<double> eye(long rows, long cols)
        {
            var s = Storage<double>.Create(new Size(rows, cols));
            for (long i = 0; i < Math.Min(rows, cols); i++) s.SetValueSeq(1.0, i + i * rows);
            return s.RetArray;
        }

        /// <summary>An array of the given size whose elements are all <paramref name="value"/>.</summary>
        public static RetArray<double> array(double value, Size size) => array(value, dims(size));
        public static RetArray<T> array<T>(T value, params long[] dims)
        {
            var s = Storage<T>.Create(new Size(dims));
            for (long i = 0, n = s.S.NumberOfElements; i < n; i++) s.SetValueSeq(value, i);
            return s.RetArray;
        }

        /// <summary>A column vector of the given elements.</summary>
        public static RetArray<double> vector(params double[] values) => vector<double>(values);
        public static RetArray<T> vector<T>(params T[] values)
        {
            var s = Storage<T>.Create(new Size(values.Length, 1));
            for (int i = 0; i < values.Length; i++) s.SetValueSeq(values[i], i);
            return s.RetArray;
        }

        /// <summary>An array of the size that <paramref name="size"/> lists, its elements start, start + step, ...
        /// in column major order.</summary>
        public static RetArray<T> counter<T>(T start, T step, InArray<long> size) where T : System.Numerics.INumber<T>
        {
            var dims = new long[size.S.NumberOfElements];
            for (int d = 0; d < dims.Length; d++) dims[d] = size.GetValue(d);
            var s = Storage<T>.Create(new Size(dims));
            T v = start;
            for (long i = 0, n = s.S.NumberOfElements; i < n; i++, v += step) s.SetValueSeq(v, i);
            return s.RetArray;
        }

        /// <summary>Memory for n elements of T on the host, which stays put until <see cref="free{T}"/>.</summary>
        public static MemoryHandle New<T>(long n, uint device = DeviceManager.PinnedDeviceID, bool clear = false) => DeviceManager.GetDevice(device).New<T>((ulong)n, clear);

        /// <summary>Gives back memory from <see cref="New{T}"/>.</summary>
        public static void free<T>(MemoryHandle handle, uint device = DeviceManager.PinnedDeviceID, bool clear = false) => handle?.Dispose();

        /// <summary><paramref name="A"/>, or if it is null, what <paramref name="create"/> gives.</summary>
        public static RetArray<double> checknull(InArray<double> A, Func<RetArray<double>> create) => isnull(A) ? create() : A.C;

        static RetArray<T> create<T>(long[] dims, StorageOrders order = StorageOrders.ColumnMajor)
            => Storage<T>.Create(Size.Dense(dims, order)).RetArray;

        static long[] dims(Size size)
        {
            var d = new long[size.NumberOfDimensions];
            for (int i = 0; i < d.Length; i++) d[i] = size[i];
            return d;
        }
        #endregion

        #region tests
        /// <summary>True if <paramref name="A"/> is null.</summary>
        public static bool isnull(BaseArray A) => A is null;

        /// <summary>True if <paramref name="A"/> is null or has no elements.</summary>
        public static bool isempty(BaseArray A) => A is null || A.IsEmpty;


        /// <summary>True if any element of <paramref name="A"/> is true.</summary>
        public static RetLogical anyall(BaseArray<bool> A)
        {
            foreach (var b in A) if (b) return true;
            return false;
        }
        #endregion
    }
}
