using System;
using System.Linq;
using ILNumerics.Core.Misc;
using ILNumerics.Misc;
using Xunit;

namespace ILNumerics.Tests.Core
{
    // QuickSort (single threaded, pointer based) and ILQuickSort (multi threaded, array based).
    public unsafe class SortTests
    {
        static readonly Random Rnd = new Random(7);

        [Fact]
        public void AscendingSortPutsNaNsLast()
        {
            var data = Enumerable.Range(0, 300).Select(i => i % 17 == 0 ? float.NaN : (float)Rnd.Next(-1000, 1000)).ToArray();
            var expected = data.Where(v => !float.IsNaN(v)).OrderBy(v => v).ToArray();
            // The range is inclusive, so hi is Length - 1; the last argument is the element
            // stride.
            fixed (float* p = data) QuickSort.QuickSortAscST(p, 0, data.Length - 1, 1);
            // NaNs have no place among the numbers, so only that all of them end up last is
            // checked.
            Assert.Equal(expected, data.Take(expected.Length));
            Assert.All(data.Skip(expected.Length), v => Assert.True(float.IsNaN(v)));
        }

        [Fact]
        public void IndexSortsKeepEachIndexWithItsValue_BothDirections()
        {
            var orig = Enumerable.Range(0, 200).Select(_ => (long)Rnd.Next(-50, 50)).ToArray();
            foreach (bool descending in new[] { false, true })
            {
                var vec = (long[])orig.Clone();
                var idx = Enumerable.Range(0, vec.Length).Select(i => (long)i).ToArray();
                fixed (long* pv = vec) fixed (long* pi = idx)
                    if (descending) QuickSort.QuickSortDescIDXST(pv, pi, 0, vec.Length - 1, 1);
                    else QuickSort.QuickSortAscIDXST(pv, pi, 0, vec.Length - 1, 1);
                Assert.Equal(descending ? orig.OrderByDescending(v => v) : orig.OrderBy(v => v), vec);
                // Each index must still name the original position of the value beside it.
                Assert.Equal(vec, idx.Select(i => orig[i]));
                // Every original position must appear exactly once, even where values repeat.
                Assert.Equal(Enumerable.Range(0, vec.Length).Select(i => (long)i), idx.OrderBy(i => i));
            }
        }

        [Fact]
        public void StridedSortTouchesOnlyItsElements()
        {
            // inc = 2 sorts the elements at even offsets; the odd ones stay where they are.
            var data = Enumerable.Range(0, 100).Select(i => (ushort)(i % 2 == 1 ? 7 : Rnd.Next(0, 60000))).ToArray();
            var odd = data.Where((v, i) => i % 2 == 1).ToArray();
            var even = data.Where((v, i) => i % 2 == 0).OrderByDescending(v => v).ToArray();
            // With stride 2 the last even offset is 98 = Length - 2, the inclusive upper bound.
            fixed (ushort* p = data) QuickSort.QuickSortDescST(p, 0, data.Length - 2, 2);
            Assert.Equal(even, data.Where((v, i) => i % 2 == 0));
            Assert.Equal(odd, data.Where((v, i) => i % 2 == 1));
        }

        [Fact]
        public void ComplexDescendingSortOrdersByTheTypesComparison_NaNsApart()
        {
            var data = Enumerable.Range(0, 120).Select(i => i % 13 == 0 ? complex.NaN : new complex(Rnd.Next(-9, 9), Rnd.Next(-9, 9))).ToArray();
            int nans = data.Count(complex.IsNaN);
            fixed (complex* p = data) QuickSort.QuickSortDescST(p, 0, data.Length - 1, 1);
            var numbers = data.Where(v => !complex.IsNaN(v)).ToArray();
            Assert.Equal(data.Length - nans, numbers.Length);
            // Complex numbers have no natural order, so only the type's own > operator is checked:
            // no element may exceed the one before it.
            for (int i = 1; i < numbers.Length; i++)
                Assert.False(numbers[i] > numbers[i - 1]);
        }

        [Fact]
        public void MultiThreadedSortsSortLargeArrays_WithIndices()
        {
            // Above Settings.MinParallelElement2Count elements the sort hands parts to worker threads.
            var orig = Enumerable.Range(0, 3 * Settings.MinParallelElement2Count).Select(_ => Rnd.Next()).ToArray();
            var vec = (int[])orig.Clone();
            ILQuickSort.QuickSortAscMT(vec, 0, vec.Length - 1, 1);
            Assert.Equal(orig.OrderBy(v => v), vec);

            vec = (int[])orig.Clone();
            var idx = Enumerable.Range(0, vec.Length).ToArray();
            ILQuickSort.QuickSortDescIDXMT(vec, idx, 0, vec.Length - 1, 1);
            Assert.Equal(orig.OrderByDescending(v => v), vec);
            // idx must still map each sorted value back to its original position.
            Assert.Equal(vec, idx.Select(i => orig[i]));
        }

        [Theory]
        [InlineData(60, false)]
        [InlineData(3000, false)]
        [InlineData(3000, true)]
        public void EveryILQuickSortOrdersLikeAnOrderedCopy_WithIndices(int n, bool threaded)
        {
            // A lower threshold lets the run of a few thousand hand parts to worker threads.
            int minParallel = Settings.MinParallelElement2Count;
            // The setting is static and read by other tests, so it is restored in finally even
            // when a check fails.
            Settings.MinParallelElement2Count = threaded ? 100 : minParallel;
            try
            {
                Check(n, r => (uint)r.Next(), ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortAscIDXMT, ILQuickSort.QuickSortDescIDXMT);
                Check(n, r => (ushort)r.Next(), ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortAscIDXMT, ILQuickSort.QuickSortDescIDXMT);
                // Differences of two nonnegative Next() values add negatives; as int they cannot
                // overflow, since both lie in [0, int.MaxValue).
                Check(n, r => (long)r.Next() - r.Next(), ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortAscIDXMT, ILQuickSort.QuickSortDescIDXMT);
                Check(n, r => r.Next() - r.Next(), ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortAscIDXMT, ILQuickSort.QuickSortDescIDXMT);
                // The short cast keeps the low 16 bits, so about half the values come out
                // negative.
                Check(n, r => (short)r.Next(), ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortAscIDXMT, ILQuickSort.QuickSortDescIDXMT);
            }
            finally { Settings.MinParallelElement2Count = minParallel; }
        }

        static void Check<T>(int n, Func<Random, T> next, Action<T[], int, int, int> asc, Action<T[], int, int, int> desc,
            Action<T[], int[], int, int, int> ascIdx, Action<T[], int[], int, int, int> descIdx)
        {
            var orig = Enumerable.Range(0, n).Select(_ => next(Rnd)).ToArray();
            foreach (bool descending in new[] { false, true })
            {
                var expected = descending ? orig.OrderByDescending(v => v).ToArray() : orig.OrderBy(v => v).ToArray();
                var vec = (T[])orig.Clone();
                (descending ? desc : asc)(vec, 0, n - 1, 1);
                // SequenceEqual with a message names the element type and direction on failure.
                Assert.True(expected.SequenceEqual(vec), $"{typeof(T).Name} {(descending ? "desc" : "asc")}");
                vec = (T[])orig.Clone();
                var idx = Enumerable.Range(0, n).ToArray();
                (descending ? descIdx : ascIdx)(vec, idx, 0, n - 1, 1);
                Assert.True(expected.SequenceEqual(vec), $"{typeof(T).Name} {(descending ? "desc" : "asc")} with indices");
                Assert.Equal(vec, idx.Select(i => orig[i]));
                Assert.Equal(Enumerable.Range(0, n), idx.OrderBy(i => i));
            }
        }
    }
}
