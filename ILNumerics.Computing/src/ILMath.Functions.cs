using System;
using ILNumerics.Core.Functions.Builtin;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    // Element-wise functions and reductions for every element type that has a kernel for them. The legacy
    // fallback of the generated segments (003) calls them by these names.
    public static partial class ILMath
    {
        /// <summary>Runs the element-wise kernel of the operation (in place or out of place, whichever the element type has).</summary>
        static RetArray<T> map<T>(string operation, BaseArray<T> A)
        {
            var a = BaseArray<T>.StorageOf(A);
            var inPlace = KernelLookup.Find<Func<Storage<T>, bool, Storage<T>>>(operation, typeof(T));
            return (inPlace != null ? inPlace(a, false) : KernelLookup.Get<Func<Storage<T>, Storage<T>>>(operation, typeof(T))(a)).RetArray;
        }

        /// <summary>The function of each element, where no kernel exists for it.</summary>
        static RetArray<double> map(InArray<double> A, Func<double, double> f)
        {
            var a = A.Storage;
            var Out = Storage<double>.Create(new Size(dims(a.S)));
            long i = 0;
            foreach (var v in A) Out.SetValueSeq(f(v), i++);
            return Out.RetArray;
        }

        static RetArray<T> reduce<T>(string operation, BaseArray<T> A, int dim)
            => KernelLookup.Get<Func<Storage<T>, int, Storage<T>>>(operation, typeof(T))(BaseArray<T>.StorageOf(A), dim).RetArray;

        public static RetArray<T> sin<T>(BaseArray<T> A) => map("Sin", A);
        public static RetArray<T> sinh<T>(BaseArray<T> A) => map("HyperbolicSine", A);
        public static RetArray<T> cosh<T>(BaseArray<T> A) => map("Cosh", A);
        public static RetArray<T> tan<T>(BaseArray<T> A) => map("Tan", A);
        public static RetArray<T> atan<T>(BaseArray<T> A) => map("Atan", A);
        public static RetArray<T> floor<T>(BaseArray<T> A) => map("Floor", A);
        public static RetArray<T> ceil<T>(BaseArray<T> A) => map("Ceiling", A);
        /// <summary>Rounds towards zero.</summary>
        public static RetArray<T> fix<T>(BaseArray<T> A) => map("Fix", A);
        public static RetArray<T> squared<T>(BaseArray<T> A) => map("Squared", A);
        public static RetArray<double> acos(InArray<double> A) => map(A, Math.Acos);
        public static RetArray<double> asin(InArray<double> A) => map(A, Math.Asin);

        /// <summary>The angle of each point (B, A), in (-pi, pi] (broadcasting).</summary>
        public static RetArray<T> atan2<T>(BaseArray<T> A, BaseArray<T> B)
            => KernelLookup.Get<Func<Storage<T>, Storage<T>, Storage<T>>>("Atan2", typeof(T))(BaseArray<T>.StorageOf(A), BaseArray<T>.StorageOf(B)).RetArray;

        /// <summary>The sums along dimension <paramref name="dim"/>.</summary>
        public static RetArray<T> sum<T>(BaseArray<T> A, int dim) => reduce("Sum", A, dim);
        /// <summary>The products along dimension <paramref name="dim"/>.</summary>
        public static RetArray<T> prod<T>(BaseArray<T> A, int dim) => reduce("Prod", A, dim);

        /// <summary>True where any element along dimension <paramref name="dim"/> is not zero.</summary>
        public static RetLogical any<T>(BaseArray<T> A, int dim)
            => KernelLookup.Get<Func<Storage<T>, int, LogicalStorage>>("Any", typeof(T))(BaseArray<T>.StorageOf(A), dim).RetArray;
        /// <summary>True where any element along dimension <paramref name="dim"/> is true.</summary>
        public static RetLogical any(InLogical A, int dim)
            => KernelLookup.Get<Func<LogicalStorage, int, LogicalStorage>>("Any", typeof(bool))(A.Storage, dim).RetArray;
    }
}
