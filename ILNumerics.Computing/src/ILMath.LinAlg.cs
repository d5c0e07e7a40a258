using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    // Linear algebra: the work is handed on to MathNet.Numerics.
    public static partial class ILMath
    {
        static Matrix<double> matrix(InArray<double> A)
        {
            if (A.S.NumberOfDimensions > 2) throw new ArgumentException("linear algebra works on matrices");
            var values = new double[A.S.NumberOfElements];
            long i = 0;
            foreach (var v in A) values[i++] = v;
            return DenseMatrix.Build.DenseOfColumnMajor((int)A.S[0], (int)A.S[1], values);
        }

        static RetArray<double> array(Matrix<double> M)
        {
            var s = Storage<double>.Create(new Size(M.RowCount, M.ColumnCount));
            var values = M.ToColumnMajorArray();
            for (int i = 0; i < values.Length; i++) s.SetValueSeq(values[i], i);
            return s.RetArray;
        }

        /// <summary>The matrix product A * B.</summary>
        public static RetArray<double> multiply(InArray<double> A, InArray<double> B) => array(matrix(A) * matrix(B));

        /// <summary>The matrix product A * B * C.</summary>
        public static RetArray<double> multiply(InArray<double> A, InArray<double> B, InArray<double> C) => array(matrix(A) * matrix(B) * matrix(C));

        /// <summary>The solution X of A * X = B (least squares for a non square A).</summary>
        public static RetArray<double> linsolve(InArray<double> A, InArray<double> B) => array(matrix(A).Solve(matrix(B)));

        /// <summary>The Moore-Penrose pseudo inverse.</summary>
        public static RetArray<double> pinv(InArray<double> A) => array(matrix(A).PseudoInverse());

        /// <summary>The upper triangular R with R' * R = A of a symmetric positive definite A. If A is not positive
        /// definite, this throws if <paramref name="throwException"/> is true and gives an empty array otherwise.</summary>
        public static RetArray<double> chol(InArray<double> A, bool throwException = true)
        {
            try
            {
                return array(matrix(A).Cholesky().Factor.Transpose());
            }
            catch (ArgumentException) when (!throwException)
            {
                return empty();
            }
        }

        /// <summary>For a vector: the matrix with its elements on diagonal k. For a matrix: the column of its
        /// elements on diagonal k.</summary>
        public static RetArray<double> diag(InArray<double> A, int k = 0)
        {
            if (A.IsVector)
            {
                long n = A.S.NumberOfElements, m = n + Math.Abs(k);
                var s = Storage<double>.Create(new Size(m, m));
                for (long i = 0; i < n; i++)
                    s.SetValueSeq(A.GetValue(i), (k >= 0 ? i : i - k) + (k >= 0 ? i + k : i) * m);
                return s.RetArray;
            }
            long rows = A.S[0], cols = A.S[1];
            long len = Math.Max(0, Math.Min(k >= 0 ? rows : rows + k, k >= 0 ? cols - k : cols));
            var d = Storage<double>.Create(new Size(len, 1));
            for (long i = 0; i < len; i++)
                d.SetValueSeq(A.GetValue(k >= 0 ? i : i - k, k >= 0 ? i + k : i), i);
            return d.RetArray;
        }

        /// <summary>A and B side by side (the rows must agree).</summary>
        public static RetArray<double> horzcat(InArray<double> A, InArray<double> B)
        {
            if (A.S[0] != B.S[0]) throw new ArgumentException("horzcat needs arrays with the same number of rows");
            var s = Storage<double>.Create(new Size(A.S[0], A.S[1] + B.S[1]));
            long i = 0;
            foreach (var v in A) s.SetValueSeq(v, i++);
            foreach (var v in B) s.SetValueSeq(v, i++);
            return s.RetArray;
        }

        /// <summary>The p-norm (p = 1, 2 or infinity) of a vector, or the induced matrix norm of a matrix.</summary>
        public static RetArray<double> norm(InArray<double> A, double p = 2.0)
        {
            if (A.IsEmpty) return 0.0;
            var M = matrix(A);
            if (A.IsVector)
            {
                var v = DenseVector.OfEnumerable(M.Enumerate());
                return p == 1 ? v.L1Norm() : p == 2 ? v.L2Norm() : double.IsPositiveInfinity(p) ? v.InfinityNorm() : v.Norm(p);
            }
            if (p == 1) return M.L1Norm();
            if (p == 2) return M.L2Norm();
            if (double.IsPositiveInfinity(p)) return M.InfinityNorm();
            throw new ArgumentException("matrix norms are defined for p = 1, 2 and infinity");
        }

        /// <summary>The sequential indices of the true elements.</summary>
        public static RetArray<int> find32(InLogical A)
        {
            var found = new System.Collections.Generic.List<int>();
            int i = 0;
            foreach (var b in A) { if (b) found.Add(i); i++; }
            return vector(found.ToArray());
        }
    }
}
