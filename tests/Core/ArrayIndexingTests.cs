using System.Linq;
using ILNumerics.Core.StorageLayer;
using Xunit;
using static ILNumerics.Globals;

namespace ILNumerics.Tests.Core
{
    // Indexing of arrays as the optimization toolbox uses it: full, r(...) with end, strings, masks and
    // growing on assignment past the end.
    public class ArrayIndexingTests
    {
        static Array<double> Matrix(long rows, long cols)
        {
            var s = Storage<double>.Create(new Size(rows, cols));
            for (long i = 0; i < rows * cols; i++) s.SetValueSeq(i, i);
            return s.GetLocalArray();
        }

        [Fact]
        public void SubarraysByFullRangesEndAndStrings()
        {
            Array<double> A = Matrix(3, 4);            // column major: A[r, c] = r + 3c
            Assert.Equal(new double[] { 3, 4, 5 }, A[full, 1]);
            Assert.Equal(new long[] { 1, 4 }, new[] { A[1, full].S[0], A[1, full].S[1] });
            Assert.Equal(new double[] { 1, 4, 7, 10 }, A[1, full]);
            Assert.Equal(new double[] { 6, 7, 8, 9, 10, 11 }, A[full, r(2, end)]);
            Assert.Equal(new double[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, A[full, r(0, end - 1)]);
            Assert.Equal(new double[] { 9, 10, 11 }, A[":;end"]);
            Assert.Equal(new double[] { 5 }, A["2", "1"]);
            Assert.Equal(11.0, A.GetValue(11));
            Assert.Equal(new double[] { 0, 3, 6, 9, 1, 4, 7, 10, 2, 5, 8, 11 }, A.T);
        }

        [Fact]
        public void AssignmentWritesPositionsAndGrowsPastTheEnd()
        {
            Array<double> A = Matrix(2, 2);
            InArray<double> B = A;                     // shares the storage until one of them writes
            A[full, end] = 7.0;
            Assert.Equal(new double[] { 0, 1, 7, 7 }, A);
            Assert.Equal(new double[] { 0, 1, 2, 3 }, B);
            A[1, 3] = -1.0;                            // past the last column: A grows to 2 x 4
            Assert.Equal(new double[] { 0, 1, 7, 7, 0, 0, 0, -1 }, A);
            Array<double> v = Matrix(3, 1);
            v[5] = 9.0;                                // a vector grows along its length
            Assert.Equal(new double[] { 0, 1, 2, 0, 0, 9 }, v);
            Assert.Throws<System.ArgumentException>(() => A[full, 0] = Matrix(3, 1));
        }

        [Fact]
        public void OutParameterWritesBackToItsArray()
        {
            Array<double> target = Matrix(1, 1);
            OutArray<double> o = target;
            o.a = Matrix(2, 3);
            Assert.Equal(new long[] { 2, 3 }, new[] { target.S[0], target.S[1] });
        }
    }
}
