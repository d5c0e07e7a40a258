using System;
using System.Linq;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.StorageLayer;
using Xunit;
using static ILNumerics.ILMath;
using M = ILNumerics.Core.Functions.Builtin.MathInternal;
using N = ILNumerics.Core.Functions.Builtin.numpyInternal;

namespace ILNumerics.Tests.Numpy
{
    // The numpy part (009): numpy and its extension methods check the licence; the work is done by
    // numpyInternal and MathInternal (006), which the tests call.
    public class NumpyTests
    {
        // The 2 x 3 matrix [a c e; b d f] of the elements a, b, c, ... (column by column).
        static RetArray<T> M23<T>(params T[] seq) => vector(seq).Reshape(2, 3);
        /// <summary>
        /// The length of every dimension, e.g. { 2, 3 } for a 2 x 3 matrix.
        /// </summary>
        static long[] Dims(BaseArray A) => Enumerable.Range(0, (int)A.S.NumberOfDimensions).Select(d => A.S[d]).ToArray();

        [Fact]
        public void NumpyAndItsExtensionMethodsRefuseWithoutLicence()
        {
            // The refusal surfaces as a TypeInitializationException, on numpy as on its extension
            // method.
            Assert.IsType<TypeInitializationException>(Assert.ThrowsAny<Exception>(() => numpy.sum<int>(vector(1.0, 2.0))));
            Array<double> A = vector(1.0, 2.0);
            Assert.IsType<TypeInitializationException>(Assert.ThrowsAny<Exception>(() => A.flatten()));
        }

        [Fact]
        public void SumProdMean_AlongAxes_OverAll_KeepDims()
        {
            Array<double> A = M23(1.0, 4, 5, 2, 3, 6);                    // [1 5 3; 4 2 6]
            // Axis 0 runs down the columns: 1+4, 5+2, 3+6. The summed axis leaves a 3 x 1 result;
            // keepdims keeps it as length 1, giving 1 x 3.
            Assert.Equal(new double[] { 5, 7, 9 }, N.sum(A, vector(0)));
            Assert.Equal(new long[] { 3, 1 }, Dims(N.sum(A, vector(0))));
            Assert.Equal(new long[] { 1, 3 }, Dims(N.sum(A, vector(0), keepdims: true)));
            // -1 counts from the end, here the rows: 1+5+3 = 9 and 4+2+6 = 12.
            Assert.Equal(new double[] { 9, 12 }, N.sum(A, vector(-1L)));
            // With no axis all six elements are summed; keepdims then gives 1 x 1.
            Assert.Equal(21.0, (double)N.sum<int>(A));
            Assert.Equal(new long[] { 1, 1 }, Dims(N.sum<int>(A, null, true)));
            // Down the columns: 1*4, 5*2, 3*6.
            Assert.Equal(new[] { 4, 10, 18 }, N.prod(M23(1, 4, 5, 2, 3, 6), vector(0)));
            // Along an empty axis: the empty sum is 0, the empty product 1.
            Assert.Equal(new short[] { 0, 0 }, N.sum(empty<short>(2, 0), vector(1)));
            Assert.Equal(new ulong[] { 1, 1 }, N.prod(empty<ulong>(2, 0), vector(1)));
            // The mean of integers is double; other types keep theirs.
            Assert.Equal(3.5, (double)N.mean<int>(M23<byte>(1, 4, 5, 2, 3, 6)));
            // Row means of long values come back as double: (1+5+3)/3 = 3 and (4+2+6)/3 = 4.
            Assert.Equal(new double[] { 3, 4 }, N.mean(M23(1L, 4, 5, 2, 3, 6), vector(1)));
            Assert.Equal(new float[] { 2.5f, 3.5f, 4.5f }, N.mean(M23(1f, 4, 5, 2, 3, 6), vector(0)));
            // ((1,1) + (3,-1)) / 2 = (2,0).
            Assert.Equal(new complex(2, 0), (complex)N.mean<int>(vector(new complex(1, 1), new complex(3, -1))));
            // A has only the axes 0 and 1.
            Assert.Throws<ArgumentOutOfRangeException>(() => N.sum(A, vector(2)));
        }

        [Fact]
        public void CumsumAlongAnAxisOrOverAll_Cumprod()
        {
            Array<double> A = M23(1.0, 4, 5, 2, 3, 6);
            // Running sums down each column: 1, 1+4; 5, 5+2; 3, 3+6.
            Assert.Equal(new double[] { 1, 5, 5, 7, 3, 9 }, N.cumsum<int>(A, 0));
            // Along the rows, [1 5 3] gives 1 6 9 and [4 2 6] gives 4 6 12. They are listed column
            // by column.
            Assert.Equal(new double[] { 1, 4, 6, 6, 9, 12 }, N.cumsum<int>(A, -1));
            var all = N.cumsum<int>(A);
            // With no axis the sum runs in column-major order 1 4 5 2 3 6, and the result is a 6 x
            // 1 column.
            Assert.Equal(new double[] { 1, 5, 10, 12, 15, 21 }, all);
            Assert.Equal(new long[] { 6, 1 }, Dims(all));
            // Along axis 1, [1 5 3] gives 1 5 15 and [4 2 6] gives 4 8 48, listed column by
            // column.
            Assert.Equal(new short[] { 1, 4, 5, 8, 15, 48 }, N.cumprod<long>(M23<short>(1, 4, 5, 2, 3, 6), 1));
        }

        [Fact]
        public void AllAny_AlongAnAxisAndOverAll_NaNIsTrue()
        {
            Array<double> B = M23(0.0, 1, double.NaN, 2, 0, 0);          // [0 NaN 0; 1 2 0]
            // NaN counts as true. Column [0 1] is not all true but has one, [NaN 2] is all true,
            // and [0 0] is neither.
            Assert.Equal(new[] { false, true, false }, N.all(B, vector(0)));
            Assert.Equal(new[] { true, true, false }, N.any(B, vector(0)));
            // Every row holds a zero.
            Assert.Equal(new[] { false, false }, N.all(B, vector(1)));
            Assert.Equal(new long[] { 2, 1 }, Dims(N.any(B, vector(1), keepdims: true)));
            Assert.False((bool)N.all<int>(B));
            Assert.True((bool)N.any<int>(B));
            Assert.False((bool)N.any<int>(M23(0, 0, 0, 0, 0, 0)));
            // A complex element is true when either part is nonzero, so (0,1) counts.
            Assert.True((bool)N.all<int>(vector(new complex(0, 1), new complex(2, 0))));
            // Over no elements: all is true, any is false.
            Assert.True((bool)N.all<int>(empty<ushort>(0, 3)));
            Assert.False((bool)N.any<int>(empty<sbyte>(0, 3)));
        }

        [Fact]
        public void MaxMinWithIndices_NaNGivenOrLeftOut()
        {
            Array<long> I = empty<long>();
            Array<double> A = M23(1.0, 4, 5, 2, 3, 6);
            Assert.Equal(new double[] { 4, 5, 6 }, N.max(A, I, 0, false));
            Assert.Equal(new long[] { 1, 0, 1 }, I);
            // The row minima 1 and 2 sit in columns 0 and 1.
            Assert.Equal(new double[] { 1, 2 }, N.min(A, I));              // along the last axis, kept
            Assert.Equal(new long[] { 2, 1 }, Dims(I));
            // numpyInternal gives a NaN, MathInternal (nanmax, nanmin) leaves it out.
            Assert.Equal(double.NaN, (double)N.max(vector(1.0, double.NaN, 3.0), I, 0));
            // The NaN and its position are returned.
            Assert.Equal(1L, (long)I);
            // The NaN is skipped, and 3 at position 2 wins.
            Assert.Equal(3f, (float)M.max(vector(1f, float.NaN, 3f), I));
            Assert.Equal(2L, (long)I);
            Assert.Equal(new fcomplex(0, 3), (fcomplex)M.max(vector(new fcomplex(1, 1), fcomplex.NaN, new fcomplex(0, 3)), I));
            Assert.Equal(2L, (long)I);
            // Column-major 3 x 2: column [2 NaN -1] gives -1 at row 2. The all-NaN column gives
            // NaN with index -1.
            Assert.Equal(new double[] { -1, double.NaN }, M.min(vector(2.0, double.NaN, -1.0, double.NaN, double.NaN, double.NaN).Reshape(3, 2), I));
            Assert.Equal(new long[] { 2, -1 }, I);
            // Over all elements: the index counts in the given order.
            Array<int> B = M23(1, 4, 9, 2, 3, 6);                          // [1 9 3; 4 2 6]
            // Column-major order 1 4 9 2 3 6 puts 9 at 2, and row-major order 1 9 3 4 2 6 puts it
            // at 1.
            Assert.Equal(9, (int)M.maxall(B, I, StorageOrders.ColumnMajor, false));
            Assert.Equal(2L, (long)I);
            M.maxall(B, I, StorageOrders.RowMajor, false);
            Assert.Equal(1L, (long)I);
            // Along an axis of length 0 there is no element to pick, so max throws, unlike sum and
            // prod.
            Assert.Throws<ArgumentException>(() => M.max(empty<int>(0, 3), I, 0));
        }

        [Fact]
        public void PutWithEachMode_RaiseRefusesBeforeWriting()
        {
            Array<int> P = vector(0, 1, 2, 3, 4);
            // A negative index counts from the end: -1 is position 4.
            N.put(P, vector(0, 2, -1), vector(-44, -55, 9));
            Assert.Equal(new[] { -44, 1, -55, 3, 9 }, P);
            // Wrap: 6 mod 5 = 1, and -7 + 10 = 3.
            N.put(P, vector(6L, -7L), vector(7, 8), PutModes.Wrap);
            Assert.Equal(new[] { -44, 7, -55, 8, 9 }, P);
            // Clip: 10 becomes the last index 4, and -3 becomes 0.
            N.put(P, vector(10.0, -3.0), vector(100, 200), PutModes.Clip);
            Assert.Equal(new[] { 200, 7, -55, 8, 100 }, P);
            // A single value is written to every index.
            N.put(P, vector(1, 2, 3), vector(5));
            Assert.Equal(new[] { 200, 5, 5, 5, 100 }, P);
            Assert.Throws<IndexOutOfRangeException>(() => N.put(P, vector(0, 5), vector(1, 2)));
            // Index 5 is out of range, and element 0 keeps 200: all indices are checked before
            // anything is written.
            Assert.Equal(200, P.GetValue(0));
        }

        [Fact]
        public void RepeatAlongAnAxisOrOverAll()
        {
            Array<double> R = M23(1.0, 4, 5, 2, 3, 6);                    // [1 5 3; 4 2 6]
            // One count applies to every column, so each column appears twice and 2 x 3 becomes 2
            // x 6.
            var cols = N.repeat(R, vector(2L), 1u);
            Assert.Equal(new long[] { 2, 6 }, Dims(cols));
            Assert.Equal(new double[] { 1, 4, 1, 4, 5, 2, 5, 2, 3, 6, 3, 6 }, cols);
            // Counts per row: row 0 is left out and row 1 appears twice, giving [4 2 6; 4 2 6].
            var rows = N.repeat(R, vector(0, 2), 0u);
            Assert.Equal(new long[] { 2, 3 }, Dims(rows));
            Assert.Equal(new double[] { 4, 4, 2, 2, 6, 6 }, rows);
            // With no axis each element takes its own count: 1 twice, 4 once, 5 three times.
            Assert.Equal(new double[] { 1, 1, 4, 5, 5, 5 }, N.repeat(vector(1.0, 4, 5), vector(2, 1, 3)));
            // There are three counts for two rows.
            Assert.Throws<ArgumentException>(() => N.repeat(R, vector(1, 2, 3), 0u));
        }

        [Fact]
        public void SortAndArgsort_BothDirections_NaNLast()
        {
            Array<long> I = empty<long>();
            Array<double> S = vector(3.0, double.NaN, 1.0, 2.0);
            Assert.Equal(new[] { 1.0, 2, 3, double.NaN }, M.sort(S, I, -1, false));
            Assert.Equal(new long[] { 2, 3, 0, 1 }, I);
            // NaN stays last in descending order too.
            Assert.Equal(new[] { 3.0, 2, 1, double.NaN }, M.sort(S, I, -1, true));
            Assert.Equal(new long[] { 0, 3, 2, 1 }, I);
            Assert.Equal(new[] { 3.0, double.NaN, 1, 2 }, S);              // the input stays
            Assert.Equal(new[] { 5, 6, 3, 4, 1, 2 }, M.sort(M23(1, 4, 5, 2, 3, 6), I, 1, true));
            Assert.Equal(new long[] { 1, 2, 2, 0, 0, 1 }, I);
            Assert.Equal(new long[] { 3, 2, 0 }, M.sort(vector(0L, 3, 2), -1, true));
        }

        [Fact]
        public void FlattenResizeSqueezeFill_ThroughTheirArrayAndSizeMembers()
        {
            // flatten: the elements in the given order, as a vector
            Array<int> A = M23(1, 4, 5, 2, 3, 6);
            // -1 with row-major order reads the matrix row by row.
            Assert.Equal(new[] { 1, 5, 3, 4, 2, 6 }, A.Reshape(-1, StorageOrders.RowMajor));
            // The -1 result is a 6 x 1 column.
            Assert.Equal(new long[] { 6, 1 }, Dims(A.Reshape(-1, StorageOrders.ColumnMajor)));
            // resize: a larger buffer takes the elements, the size changes in place, the new elements are zero
            var s = A.C.Storage;
            // Eight elements for the 2 x 4 size below. The two beyond the copied six read as zero.
            var h = DeviceManager.GetDevice().New<int>(8, true);
            // The byte count is 6 * 4 = 24, all six elements.
            s.Handles[0].CopyTo(0, h, 0, 0, new IntPtr(6 * sizeof(int)));
            s.Handles[0] = h;
            // 2 x 4 = 8 elements, as many as the new buffer holds.
            s.Size.SetAll(vector(2L, 4L), StorageOrders.ColumnMajor);
            Assert.Equal(new[] { 1, 4, 5, 2, 3, 6, 0, 0 }, s.RetArray);
            s.Size.SetScalar(0, Settings.MinNumberOfArrayDimensions);
            // Only the first element stays visible.
            Assert.Equal(new[] { 1 }, s.RetArray);
            // squeeze: finds the dimensions of length 1 and removes them; two dimensions stay
            Size z = new Size(3, 1, 2, 1);
            // The lengths of z that are 1 sit at positions 1 and 3.
            Assert.Equal(new long[] { 1, 3 }, M.find(vector(3L, 1, 2, 1) == 1L));
            // Position 3 is removed before position 1, so the lower position still refers to the
            // same dimension.
            z.RemoveDimension(3);
            z.RemoveDimension(1);
            Assert.Equal("[3x2]", z.ToString());
            // z already has only two dimensions.
            Assert.Throws<ArgumentException>(() => z.RemoveDimension(0));
            // item, itemset: sequential indices
            Assert.Equal(5, A.S.GetSeqIndex(1, 2));
            // -1 is the last of the six elements.
            Assert.Equal(5, A.S.GetSeqIndex_NP(-1));
            // Row 2 does not exist in a matrix of two rows.
            Assert.Throws<IndexOutOfRangeException>(() => A.S.GetSeqIndex(2, 0));
            // fill
            A.Storage.SetRange(Storage<int>.Create(7), Globals.ellipsis);
            Assert.Equal(new[] { 7, 7, 7, 7, 7, 7 }, A);
        }

        [Fact]
        public void ConversionsAsACastDoes()
        {
            // As a C# cast: truncation toward zero, 1.7 to 1 and -2.7 to -2.
            Assert.Equal(new[] { 1, -2 }, M.convert<double, int>(vector(1.7, -2.7)));
            // The imaginary part is dropped.
            Assert.Equal(new[] { 3.0 }, M.convert<complex, double>(vector(new complex(3, 4))));
            Assert.Equal(new[] { new fcomplex(2, 0) }, M.convert<int, fcomplex>(vector(2)));
            // true becomes 1 and false becomes 0.
            Assert.Equal(new[] { 1.0, 0.0 }, M.convert<bool, double>(vector(5, 0) != 0));
            Assert.Equal(new[] { 4f }, M.imag(vector(new fcomplex(3, 4))));
            // A conversion to the same type keeps even long.MaxValue exact.
            Assert.Equal(new[] { long.MaxValue }, M.convert<long, long>(vector(long.MaxValue)));
        }
    }
}
