using System;
using System.Linq;
using ILNumerics.Core.StorageLayer;
using Xunit;
using K = ILNumerics.Core.Functions.Builtin.InnerLoops;

namespace ILNumerics.Tests.Core
{
    // One kernel of each base family (Functions/Builtin/KernelBases.cs) through its entry point
    // (operate), on small dense and strided storages of several element types.
    public class KernelTests
    {
        /// <summary>
        /// Fills by sequential index, which counts column-major whatever the strides, so seq lists
        /// the logical matrix column by column.
        /// </summary>
        static Storage<T> Make<T>(Size size, params T[] seq)
        {
            var s = Storage<T>.Create(size);
            for (int i = 0; i < seq.Length; i++) s.SetValueSeq(seq[i], i);
            return s;
        }

        /// <summary>
        /// Reads back in the same sequential order, so every expected array is written column-major
        /// however the storage lies in memory.
        /// </summary>
        static T[] Values<T, LocalT, InT, OutT, RetT, StorageT>(BaseStorage<T, LocalT, InT, OutT, RetT, StorageT> s)
            where LocalT : ILNumerics.Core.Arrays.Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : ILNumerics.Core.Arrays.Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : ILNumerics.Core.Arrays.Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ILNumerics.Core.Arrays.ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
            => Enumerable.Range(0, (int)s.S.NumberOfElements).Select(i => s.GetValue(i)).ToArray();

        static T[] V<T>(Storage<T> s) => Values<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>(s);
        static bool[] V(LogicalStorage s) => Values<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(s);

        // The 2 x 3 matrix [1 5 3; 4 2 6], column by column.
        static readonly int[] M = { 1, 4, 5, 2, 3, 6 };
        static Size Dense23 => new Size(2, 3);
        // The same shape as every second element of a buffer, from element 1: not dense in any order.
        static Size Strided23 => new Size(1, new long[] { 2, 3 }, new long[] { 2, 4 });

        [Fact]
        public void UnaryElementwise_InPlaceReusesDenseInput_OutOfPlaceChangesType()
        {
            var a = Make(Dense23, -1.0, 2, -3, 4, -5, 6);
            // A dense input with inplace set is written over: the kernel hands back the very
            // storage it got.
            var r = K.Abs.Double.Instance.operate(a, inplace: true);
            Assert.Same(a, r);
            Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6 }, V(a));

            // A strided input is never overwritten; a row-major one keeps its order in the result.
            var s = Make(Strided23, -1, 2, -3, 4, -5, 6);
            // For a strided input, inplace is only a request: the result is new and the input
            // keeps -1 at index 0.
            var rs = K.Abs.Int32.Instance.operate(s, inplace: true);
            Assert.NotSame(s, rs);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, V(rs));
            Assert.Equal(-1, s.GetValue(0));
            // Strides 3 and 1 over a 2 x 3 shape make rows contiguous, and the result takes that
            // order instead of column-major.
            var rowMajor = Make(new Size(0, new long[] { 2, 3 }, new long[] { 3, 1 }), -1, 2, -3, 4, -5, 6);
            var rr = K.Abs.Int32.Instance.operate(rowMajor);
            Assert.Equal(StorageOrders.RowMajor, rr.S.StorageOrder);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, V(rr));

            // |3+4i| = 5 and |-2i| = 2; the result element type is double, not complex.
            var c = Make(new Size(1, 2), new complex(3, 4), new complex(0, -2));
            Assert.Equal(new double[] { 5, 2 }, V(K.Abs.Complex.Instance.operate(c)));
        }

        [Fact]
        public void OtherUnaryFamilies_Fill_ConjugateInPlace_Parameter_Test()
        {
            // Start 1.5 and step 2 over the four elements in sequential order give 1.5, 3.5, 5.5,
            // 7.5.
            var f = K.Counter.Double.Instance.operate(Storage<double>.Create(new Size(2, 2)), 1.5, 2);
            Assert.Equal(new[] { 1.5, 3.5, 5.5, 7.5 }, V(f));

            var c = Make(Strided23, new complex(1, 1), new complex(2, -2), 0, 0, 0, new complex(0, 3));
            var conj = K.ConjInplace.Complex.Instance.operate(c);
            // Only elements 1 and 5 have a nonzero imaginary part; conjugation turns 2-2i into
            // 2+2i and 3i into -3i.
            Assert.True(conj.Storage.GetValue(1) == new complex(2, 2) && conj.Storage.GetValue(5) == new complex(0, -3));

            // Two decimal places: -2.5551 gives -2.56 and 9.999 rounds up to 10.
            var rounded = K.RoundP1.Single.Instance.operate(Make(Strided23, 1.2345f, -2.5551f, 0, 0, 0, 9.999f), 2);
            Assert.Equal(new[] { 1.23f, -2.56f, 0, 0, 0, 10f }, V(rounded));

            // Infinity is not NaN; the result is a logical storage.
            var nan = K.IsNaN.Double.Instance.operate(Make(new Size(3, 1), 1.0, double.NaN, double.PositiveInfinity));
            Assert.Equal(new[] { false, true, false }, V(nan));
        }

        [Fact]
        public void Broadcasting_RowAgainstMatrix_ColumnAgainstRow_MismatchThrows()
        {
            var m = Make(Dense23, 1.0, 4, 5, 2, 3, 6);
            var row = Make(new Size(1, 3), 10.0, 20, 30);
            // The 1 x 3 row repeats down each column, so column j adds row[j]: 5 + 20 = 25, 3 + 30
            // = 33. Subtracting gives 1 - 10 = -9.
            Assert.Equal(new double[] { 11, 14, 25, 22, 33, 36 }, V(K.Add.Double.Instance.operate(m, row)));
            Assert.Equal(new double[] { -9, -6, -15, -18, -27, -24 }, V(K.Subtract.Double.Instance.operate(m, row)));

            // Strided int matrix minus a column: each row loses its own value.
            var ms = Make(Strided23, M);
            var col = Make(new Size(2, 1), 1, 2);
            // The column [1; 2] repeats across: row 0 loses 1, row 1 loses 2, so 4 - 2 = 2 and 5 -
            // 1 = 4. The result keeps the 2 x 3 shape.
            var d = K.Subtract.Int32.Instance.operate(ms, col);
            Assert.Equal(new long[] { 2, 3 }, new[] { d.S[0], d.S[1] });
            Assert.Equal(new[] { 0, 2, 4, 0, 2, 4 }, V(d));

            // A column against a row spans both lengths.
            var outer = K.MultiplyElem.Int32.Instance.operate(col, Make(new Size(1, 3), 1, 10, 100));
            Assert.Equal(new[] { 1, 2, 10, 20, 100, 200 }, V(outer));

            // Dimension 1 has lengths 3 and 2; broadcasting needs equal lengths or a 1.
            Assert.Throws<ArgumentException>(() => K.Add.Double.Instance.operate(m, Make(new Size(1, 2), 1.0, 2)));
        }

        [Fact]
        public void SaturatingVariantsClampAtTheLimits_PlainOnesWrap()
        {
            var a = Make(new Size(1, 2), (byte)250, (byte)3);
            var b = Make(new Size(1, 2), (byte)10, (byte)4);
            // 250 + 10 = 260: the saturating byte clamps to 255, while the plain one wraps to 260
            // - 256 = 4. Below, 3 - 4 clamps to 0.
            Assert.Equal(new byte[] { 255, 7 }, V(K.Add.ByteSat.Instance.operate(a, b)));
            Assert.Equal(new byte[] { 4, 7 }, V(K.Add.Byte.Instance.operate(a, b)));
            Assert.Equal(new byte[] { 240, 0 }, V(K.Subtract.ByteSat.Instance.operate(a, b)));

            var l = Make(new Size(1, 2), long.MaxValue, long.MinValue);
            var one = Make(new Size(1, 1), 1L);
            var minusOne = Make(new Size(1, 1), -1L);
            // The 1 x 1 operand broadcasts; only the element that would overflow is clamped, and
            // the other adds normally.
            Assert.Equal(new[] { long.MaxValue, long.MinValue + 1 }, V(K.Add.Int64Sat.Instance.operate(l, one)));
            Assert.Equal(new[] { long.MaxValue - 1, long.MinValue }, V(K.Add.Int64Sat.Instance.operate(l, minusOne)));
            // Plain addition wraps MaxValue + 1 to MinValue.
            Assert.Equal(new[] { long.MinValue, long.MinValue + 1 }, V(K.Add.Int64.Instance.operate(l, one)));
            // Saturating division by zero gives int.MaxValue for 5 / 0 and 0 for 0 / 0.
            Assert.Equal(new[] { int.MaxValue, 0 }, V(K.Divide.Int32Sat.Instance.operate(Make(new Size(1, 2), 5, 0), Make(new Size(1, 1), 0))));
        }

        [Fact]
        public void LogicalComparisons_Broadcast_NaNIsUnequal()
        {
            // Only element 2 of M, the 5 at row 0, column 1, equals the broadcast scalar.
            var eq = K.EqualTo.Int32.Instance.operate(Make(Strided23, M), Make(new Size(1, 1), 5));
            Assert.Equal(new[] { false, false, true, false, false, false }, V(eq));

            // NaN compares unequal even to NaN; 2 against 3 is unequal too.
            var ne = K.UnEqualTo.Double.Instance.operate(Make(new Size(1, 3), 1.0, double.NaN, 2), Make(new Size(1, 3), 1.0, double.NaN, 3));
            Assert.Equal(new[] { false, true, true }, V(ne));

            // The 1 x 1 operand broadcasts against both elements of the 1 x 2 one.
            var and = K.And.Bool.Instance.operate(LogicalStorage.Create(new Size(1, 2)).SetValue(true), LogicalStorage.Create(new Size(1, 1)).SetValue(true));
            Assert.Equal(new[] { true, false }, V(and));
        }

        [Fact]
        public void ReductionsAlongEachDimension_GiveValuesAndIndices()
        {
            foreach (var size in new[] { Dense23, Strided23 })
            {
                var a = Make(size, M);
                // Along dimension 0 the columns [1 4], [5 2], [3 6] give maxima 4, 5, 6 at rows 1,
                // 0, 1; the result is 1 x 3.
                var max0 = K.Max.Int32.Instance.operate(a, 0, out var i0);
                Assert.Equal(new[] { 4, 5, 6 }, V(max0));
                Assert.Equal(new long[] { 1, 0, 1 }, V(i0));
                Assert.Equal(new long[] { 1, 3 }, new[] { max0.S[0], max0.S[1] });
                // Along dimension 1 the rows [1 5 3] and [4 2 6] give 5 at column 1 and 6 at
                // column 2; the result is 2 x 1.
                var max1 = K.Max.Int32.Instance.operate(a, 1, out var i1);
                Assert.Equal(new[] { 5, 6 }, V(max1));
                Assert.Equal(new long[] { 1, 2 }, V(i1));
                Assert.Equal(new long[] { 2, 1 }, new[] { max1.S[0], max1.S[1] });

                var f = Make(size, M.Select(v => (float)v).ToArray());
                // Row minima 1 and 2 lie at columns 0 and 1; the row sums are 1+5+3 = 9 and 4+2+6
                // = 12.
                var min1 = K.Min.Single.Instance.operate(f, 1, out var j1);
                Assert.Equal(new[] { 1f, 2f }, V(min1));
                Assert.Equal(new long[] { 0, 1 }, V(j1));
                Assert.Equal(new double[] { 9, 12 }, V(K.Sum.Double.Instance.operate(Make(size, M.Select(v => (double)v).ToArray()), 1)));
            }
            // A dimension beyond the last one has length 1: the reduction is a copy.
            Assert.Equal(new[] { 1, 4, 5, 2, 3, 6 }, V(K.Max.Int32.Instance.operate(Make(Dense23, M), 2)));

            // Two outer dimensions, the second not following on the first (a 2 x 3 x 2 array with its last
            // two dimensions swapped): each counter wraps at its dimension's end.
            var p = Make(new Size(0, new long[] { 2, 2, 3 }, new long[] { 1, 6, 2 }), Enumerable.Range(1, 12).Select(v => (float)v).ToArray());
            // Sequential index k = i + 2j + 4l holds k + 1, so along dimension 2 the largest is
            // always at l = 2: 9, 10, 11, 12, whatever offsets i + 6j + 2l the strides give.
            var maxp = K.Max_npNaN.Single.Instance.operate(p, 2, out var ip);
            Assert.Equal(new[] { 9f, 10, 11, 12 }, V(maxp));
            Assert.Equal(new long[] { 2, 2, 2, 2 }, V(ip));
            // The overload without the index output gives the same values.
            Assert.Equal(V(maxp), V(K.Max_npNaN.Single.Instance.operate(p, 2)));

            // Only column 1 holds a nonzero; trues counts the true results, here 1.
            var any = K.Any.Int32.Instance.operate(Make(Dense23, 0, 0, 0, 7, 0, 0), 0, out long trues);
            Assert.Equal(new[] { false, true, false }, V(any));
            Assert.Equal(1L, trues);
        }

        [Fact]
        public void AllReductions_OverStridedInput()
        {
            // 1+2+3+4+5+6.5 = 21.5, as a single element.
            var sum = K.Sumall.Single.Instance.operate(Make(Strided23, 1f, 2, 3, 4, 5, 6.5f));
            Assert.Equal(new[] { 21.5f }, V(sum));
            Assert.Equal(new[] { false }, V(K.Allall.Double.Instance.operate(Make(Strided23, 1.0, 2, 0, 4, 5, 6))));
            // With no elements at all, All is true.
            Assert.Equal(new[] { true }, V(K.Allall.Double.Instance.operate(Storage<double>.Create(new Size(0, 3)))));
        }

        [Fact]
        public void CumsumAndDiff_AlongEachDimension()
        {
            foreach (var size in new[] { Dense23, Strided23 })
            {
                var a = Make(size, M);
                // Along dimension 0: [1 5], [5 7], [3 9]. Along dimension 1, row [1 5 3] gives 1 6
                // 9 and [4 2 6] gives 4 6 12, listed column-major.
                Assert.Equal(new[] { 1, 5, 5, 7, 3, 9 }, V(K.Cumsum.Int32.Instance.operate(a, 0)));
                Assert.Equal(new[] { 1, 4, 6, 6, 9, 12 }, V(K.Cumsum.Int32.Instance.operate(a, 1)));
                var d = Make(size, M.Select(v => (double)v).ToArray());
                // Differencing dimension 0 leaves one row: 4-1 = 3, 2-5 = -3, 6-3 = 3.
                Assert.Equal(new double[] { 3, -3, 3 }, V(K.Diff.Double.Instance.operate(d, 0)));
                // Each row of 3 gives 2 differences: [5-1 3-5] = [4 -2] and [2-4 6-2] = [-2 4].
                var d1 = K.Diff.Double.Instance.operate(d, 1);
                Assert.Equal((2L, 2L), (d1.S[0], d1.S[1]));
                Assert.Equal(new double[] { 4, -2, -2, 4 }, V(d1));
            }
            // The cumulative products 2, 2*3 = 6, 6*4 = 24 fit in a byte.
            Assert.Equal(new byte[] { 2, 6, 24 }, V(K.Cumprod.Byte.Instance.operate(Make(new Size(1, 3), (byte)2, (byte)3, (byte)4), 1)));
            // Differencing a dimension of length 1 leaves it at length 0, so no elements.
            Assert.Equal(0, K.Diff.Double.Instance.operate(Make(new Size(1, 3), 1.0, 2, 3), 0).S.NumberOfElements);
        }

        [Fact]
        public void Flip_OutOfPlaceAndInPlace()
        {
            // Double keeps its own kernel, Int16 uses the base's; both read the flip from the descriptors.
            var d = Make(Strided23, M.Select(v => (double)v).ToArray());
            // Flipping dimension 1 reverses the columns to [3 6], [5 2], [1 4]; flipping dimension
            // 0 swaps the two rows.
            Assert.Equal(new double[] { 3, 6, 5, 2, 1, 4 }, V(K.FlipOOplace.Double.Instance.operate(d, 1)));
            Assert.Equal(new double[] { 4, 1, 2, 5, 6, 3 }, V(K.FlipOOplace.Double.Instance.operate(d, 0)));
            var s = Make(Dense23, M.Select(v => (short)v).ToArray());
            Assert.Equal(new short[] { 4, 1, 2, 5, 6, 3 }, V(K.FlipOOplace.Int16.Instance.operate(s, 0)));

            var i = Make(Strided23, M);
            // The in-place flip works on the strided storage itself, through its local array.
            K.FlipInplace.Int32.Instance.operate(i.GetLocalArray(), 1);
            Assert.Equal(new[] { 3, 6, 5, 2, 1, 4 }, V(i));
        }

        [Fact]
        public void SortInPlaceAlongAnAxis_WithIndices()
        {
            var a = Make(Strided23, 3.0, double.NaN, 1, 5, 2, -4);
            var idx = K.SortIndAsc.Double.Instance.operate(a.GetLocalArray(), 1);
            // Rows [3 1 2] and [NaN 5 -4]; NaNs go last.
            Assert.Equal(new double[] { 1, -4, 2, 5, 3, double.NaN }, V(a));
            // Indices are positions within each row before sorting: -4 came from column 2, NaN
            // from column 0.
            Assert.Equal(new long[] { 1, 2, 2, 1, 0, 0 }, V(idx));

            var u = Make<ulong>(Dense23, 1, 9, 7, 8, 5, ulong.MaxValue);
            K.SortDesc.UInt64.Instance.operate(u.GetLocalArray(), 0);
            // Each column sorts on its own: [1 9], [7 8], [5 Max] become [9 1], [8 7], [Max 5].
            Assert.Equal(new ulong[] { 9, 1, 8, 7, ulong.MaxValue, 5 }, V(u));

            // Long enough rows (2 elements apart) for the quicksort's partitioning, both directions.
            var rnd = new Random(3);
            // Every 37th value is NaN; in the 2 x 200 shape the even sequential indices form row
            // 0, the only row checked.
            var data = Enumerable.Range(0, 400).Select(k => k % 37 == 0 ? double.NaN : rnd.Next(-50, 50)).ToArray();
            var rows = Make(new Size(2, 200), data);
            K.SortAsc.Double.Instance.operate(rows, 1);
            var row0 = data.Where((v, k) => k % 2 == 0).ToArray();
            Assert.Equal(row0.Where(v => !double.IsNaN(v)).OrderBy(v => v).Concat(row0.Where(double.IsNaN)), V(rows).Where((v, k) => k % 2 == 0));
            // v + 50 lies in 0..99, and shifting by 57 fills the top seven bits; from 64 up bit 63
            // is set, so these must order as unsigned. NaN maps to 0.
            var unsigned = data.Take(300).Select(v => double.IsNaN(v) ? 0UL : (ulong)(v + 50) << 57).ToArray();
            var big = Make(new Size(300, 1), unsigned);
            K.SortDesc.UInt64.Instance.operate(big, 0);
            Assert.Equal(unsigned.OrderByDescending(v => v), V(big));

            var c = Make(new Size(3, 1), new complex(0, 3), new complex(1, 0), new complex(-2, 0));
            // Descending gives 3i, -2, 1: -2 ranks above 1, so the order is not by real part.
            var ci = K.SortIndDesc.Complex.Instance.operate(c, 0);
            Assert.Equal(new long[] { 0, 2, 1 }, V(ci));
        }

        [Fact]
        public void ApplyUserFunctions_WithAndWithoutIndex()
        {
            var m = Make(Dense23, 1.0, 4, 5, 2, 3, 6);
            // x * 10 + y with y from the broadcast row: 4 * 10 + 0.5 = 40.5, 3 * 10 + 1 = 31.
            var r = K.Apply.Double.Instance.operate(m, Make(new Size(1, 3), 0.5, 0, 1), (x, y) => x * 10 + y);
            Assert.Equal(new double[] { 10.5, 40.5, 50, 20, 31, 61 }, V(r));

            // Strings broadcast like numbers: column [a; b] against row [x y] gives a 2 x 2 of
            // concatenations.
            var words = K.Apply.Generic<string>.Instance.operate(Make(new Size(2, 1), "a", "b"), Make(new Size(1, 2), "x", "y"), (x, y) => x + y);
            Assert.Equal(new[] { "ax", "bx", "ay", "by" }, V(words));

            // The third argument is the result element's sequential index and y goes unused, so 4
            // at index 1 gives 401 and 6 at index 5 gives 605.
            var indexed = K.ApplyIndexed.Generic_S_SS<int, double, long>.Instance.operate(Make(Strided23, M), Make(new Size(1, 1), 0.5),
                new Func<int, double, long, long>((x, y, i) => x * 100 + i));
            Assert.Equal(new long[] { 100, 401, 502, 203, 304, 605 }, V(indexed));
        }
    }
}
