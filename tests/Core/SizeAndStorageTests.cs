using System.Linq;
using ILNumerics.Core.StorageLayer;
using Xunit;

namespace ILNumerics.Tests.Core
{
    public unsafe class SizeAndStorageTests
    {
        // A 2 x 3 view with base offset 5 whose rows lie densely in memory (strides 3 and 1).
        static Size RowMajorView() => new Size(5, new long[] { 2, 3 }, new long[] { 3, 1 });

        [Fact]
        public void IteratorGivesAbsoluteOffsetsInTheAskedOrder()
        {
            var s = RowMajorView();
            Assert.Equal(StorageOrders.RowMajor, s.StorageOrder);
            // Element (i, j) lies at 5 + 3i + j, so column-major order visits 5, 8, 6, 9, 7, 10.
            Assert.Equal(new long[] { 5, 8, 6, 9, 7, 10 }, s.Iterator(StorageOrders.ColumnMajor));
            Assert.Equal(new long[] { 5, 6, 7, 8, 9, 10 }, s.Iterator(StorageOrders.RowMajor));
            Assert.Equal(StorageOrders.ColumnMajor, new Size(4, 3).StorageOrder);
            // Strides 2 and 8 make neither rows nor columns contiguous.
            Assert.Equal(StorageOrders.Other, new Size(0, new long[] { 2, 3 }, new long[] { 2, 8 }).StorageOrder);
            Assert.Empty(new Size(0, 3).Iterator(StorageOrders.ColumnMajor));
        }

        [Fact]
        public void StorageReadsAndWritesThroughItsSize()
        {
            var s = Storage<double>.Create(RowMajorView());
            double* p = (double*)s.Handles[0].Pointer;
            // The highest offset of the view is 5 + 3 + 2 = 10, so 11 elements from the buffer
            // start cover it.
            for (int i = 0; i < 11; i++) p[i] = i;
            // Sequential indices count column-major: (0,0), (1,0), (0,1), ...
            Assert.Equal(new double[] { 5, 8, 6, 9, 7, 10 }, Enumerable.Range(0, 6).Select(i => s.GetValue(i)));
            // Sequential index 3 is (1, 1), at 5 + 3 + 1 = 9.
            s.SetValueSeq(-1, 3);
            Assert.Equal(-1, p[9]);
            // Ptr points at the base offset, not at the buffer start.
            Assert.Equal(5, *s.Ptr);
            var ret = s.RetArray;
            Assert.Same(s, ret.Storage);
            Assert.Equal(StorageOrders.RowMajor, ret.StorageOrder);
        }

        [Fact]
        public void DebuggerViewListsTheRows()
        {
            var s = Storage<double>.Create(new Size(2, 3));
            for (int i = 0; i < 6; i++) s.SetValueSeq(i, i);
            var proxy = new ILNumerics.Core.Global.ArrayDebuggerProxy<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>(s.GetLocalArray());
            // Filling 0..5 column-major makes the rows 0 2 4 and 1 3 5.
            Assert.Equal(new[] { "<Double> [2x3]", " 0 2 4", " 1 3 5", "" }, proxy.Rows.Select(r => r.Text));
        }
    }
}
