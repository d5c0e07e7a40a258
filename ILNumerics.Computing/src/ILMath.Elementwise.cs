using System;
using ILNumerics.Core.Functions.Builtin;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    // Element-wise functions and reductions: they run the kernels of 006 (InnerLoops.<Operation>.<Type>).
    // The functions have no overloads for double (nor isnan/isinf, max/min of two doubles): a returned
    // array converts to double, and such an overload would be taken for it, computing with the first
    // element only. A double argument converts to an array instead.
    public static partial class ILMath
    {
        static Storage<T> storage<T>(InArray<T> A) => A?.Storage ?? throw new ArgumentNullException(nameof(A));

        static RetLogical test<T>(string operation, InArray<T> A)
            => KernelLookup.Get<Func<Storage<T>, LogicalStorage>>(operation, typeof(T))(storage(A)).RetArray;

        public static RetArray<double> abs(InArray<double> A) => map("Abs", A);
        public static RetArray<float> abs(InArray<float> A) => map("Abs", A);
        public static RetArray<double> sqrt(InArray<double> A) => map("SquareRoot", A);
        public static RetArray<double> log(InArray<double> A) => map("Log", A);
        public static RetArray<double> exp(InArray<double> A) => map("Exp", A);
        public static RetArray<double> cos(InArray<double> A) => map("Cos", A);
        public static RetArray<float> cos(InArray<float> A) => map("Cos", A);
        public static double round(double value) => Math.Round(value);

        /// <summary>Each element of A raised to the power of the matching element of B (broadcasting).</summary>
        public static RetArray<double> pow(InArray<double> A, InArray<double> B)
            => KernelLookup.Get<Func<Storage<double>, Storage<double>, Storage<double>>>("Pow", typeof(double))(storage(A), storage(B)).RetArray;

        public static RetLogical isnan(InArray<double> A) => test("IsNaN", A);
        public static RetLogical isinf(InArray<double> A) => test("IsInfinity", A);

        /// <summary>The larger of each pair of elements of A and B (broadcasting). A NaN gives the other element,
        /// or NaN if <paramref name="propagateNaN"/> is true.</summary>
        public static RetArray<double> max(InArray<double> A, InArray<double> B, bool propagateNaN = false) => pick(A, B, propagateNaN, (a, b) => a >= b);
        public static RetArray<double> min(InArray<double> A, InArray<double> B, bool propagateNaN = false) => pick(A, B, propagateNaN, (a, b) => a <= b);

        static RetArray<double> pick(InArray<double> A, InArray<double> B, bool propagateNaN, Func<double, double, bool> first)
        {
            Storage<double> a = storage(A), b = storage(B);
            var Out = Storage<double>.Create(KernelHelpers.Broadcast(a.S, b.S));
            long r = 0;
            foreach (var (i, j) in KernelHelpers.Pairs(a.S, b.S, Out.S))
            {
                double x = a.ReadAt(i), y = b.ReadAt(j);
                double v = double.IsNaN(x) ? (propagateNaN ? x : y) : double.IsNaN(y) ? (propagateNaN ? y : x) : first(x, y) ? x : y;
                Out.SetValueSeq(v, r++);
            }
            return Out.RetArray;
        }

        /// <summary>The working dimension of a reduction: dim, or if it is negative the first dimension longer than 1.</summary>
        static int workDim(Size s, int dim)
        {
            if (dim >= 0) return dim;
            for (int d = 0; d < s.NumberOfDimensions; d++) if (s[d] != 1) return d;
            return 0;
        }

        /// <summary>The sums along dimension <paramref name="dimension"/> (by default the first one longer than 1).</summary>
        public static RetArray<double> sum(InArray<double> A, int dimension = -1)
            => reduce("Sum", A, workDim(A.S, dimension));

        /// <summary>The largest elements along dimension <paramref name="dim"/> (by default the first one longer than 1);
        /// <paramref name="I"/> receives their positions along that dimension. A NaN is the largest element.</summary>
        public static RetArray<double> max(InArray<double> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => reduce("Max_npNaN", A, I, dim);

        /// <summary>The smallest elements along dimension <paramref name="dim"/>; see <see cref="max(InArray{double}, OutArray{long}, int, bool)"/>.</summary>
        public static RetArray<double> min(InArray<double> A, OutArray<long> I = null, int dim = -1, bool keepdim = true) => reduce("Min_npNaN", A, I, dim);

        /// <summary>The largest elements along dimension <paramref name="dim"/>, as <see cref="max(InArray{double}, OutArray{long}, int, bool)"/>
        /// without their positions. keepdim has no default, so that max(A, 0) stays the element-wise one.</summary>
        public static RetArray<double> max(InArray<double> A, int dim, bool keepdim) => reduce("Max_npNaN", A, null, dim);

        static RetArray<double> reduce(string operation, InArray<double> A, OutArray<long> I, int dim)
        {
            var result = KernelLookup.Get<MathInternal.ReduceWithIndices<double>>(operation, typeof(double))(storage(A), workDim(A.S, dim), out var indices);
            if (!isnull(I)) I.a = indices.RetArray;
            return result.RetArray;
        }

        static InArray<double> column(InArray<double> A) => A.Storage.Copy(new Size(A.S.NumberOfElements, 1)).RetArray;

        /// <summary>The sum of all elements.</summary>
        public static RetArray<double> sumall(InArray<double> A) => sum(column(A), 0);
        /// <summary>The largest of all elements.</summary>
        public static RetArray<double> maxall(InArray<double> A) => max(column(A), null, 0);
        /// <summary>The smallest of all elements.</summary>
        public static RetArray<double> minall(InArray<double> A) => min(column(A), null, 0);
    }
}
