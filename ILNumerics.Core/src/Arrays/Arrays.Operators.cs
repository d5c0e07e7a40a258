using System;
using System.Collections.Generic;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Functions.Builtin;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    // Element-wise operators. Both operands broadcast to a common size; scalars convert to arrays. The
    // arithmetic and the equality tests run the kernels of the element type (InnerLoops.Add, ...); the
    // ordering tests, for which there are no kernels, compare the elements here.
    public abstract partial class BaseArray<T>
    {
        public static implicit operator BaseArray<T>(T value) => Storage<T>.Create(value).RetArray;

        internal static Storage<T> StorageOf(BaseArray<T> A)
        {
            return A is ConcreteArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> c ? c.Storage
                : throw new NotSupportedException("element-wise operators are defined for numeric arrays");
        }

        static RetArray<T> binary(string operation, BaseArray<T> A, BaseArray<T> B)
        {
            if (A is null || B is null) throw new ArgumentNullException(A is null ? nameof(A) : nameof(B));
            return KernelLookup.Get<Func<Storage<T>, Storage<T>, Storage<T>>>(operation, typeof(T))(StorageOf(A), StorageOf(B)).RetArray;
        }

        /// <summary>The kernel's test of each pair of elements; where the element type has no such kernel, the
        /// comparison by the element type's ordering.</summary>
        static RetLogical logical(string operation, BaseArray<T> A, BaseArray<T> B, Func<int, bool> test)
        {
            if (A is null || B is null) throw new ArgumentNullException(A is null ? nameof(A) : nameof(B));
            var kernel = KernelLookup.Find<Func<Storage<T>, Storage<T>, LogicalStorage>>(operation, typeof(T));
            return kernel != null ? kernel(StorageOf(A), StorageOf(B)).RetArray : compare(A, B, test);
        }

        /// <summary>The comparison of each pair of elements, by the element type's ordering.</summary>
        static RetLogical compare(BaseArray<T> A, BaseArray<T> B, Func<int, bool> test)
        {
            Storage<T> a = StorageOf(A), b = StorageOf(B);
            var Out = LogicalStorage.Create(KernelHelpers.Broadcast(a.S, b.S));
            var comparer = Comparer<T>.Default;
            long r = 0;
            foreach (var (i, j) in KernelHelpers.Pairs(a.S, b.S, Out.S))
            {
                T x = a.ReadAt(i), y = b.ReadAt(j);
                // As for the number types' own operators, any comparison with NaN is false.
                Out.SetValueSeq(!isNaN(x) && !isNaN(y) && test(comparer.Compare(x, y)), r++);
            }
            return Out.RetArray;
        }

        static bool isNaN(T x) => x is double d && double.IsNaN(d) || x is float f && float.IsNaN(f);

        public static RetArray<T> operator +(BaseArray<T> A, BaseArray<T> B) => binary("Add", A, B);
        public static RetArray<T> operator -(BaseArray<T> A, BaseArray<T> B) => binary("Subtract", A, B);
        public static RetArray<T> operator *(BaseArray<T> A, BaseArray<T> B) => binary("MultiplyElem", A, B);
        public static RetArray<T> operator /(BaseArray<T> A, BaseArray<T> B) => binary("Divide", A, B);
        public static RetArray<T> operator -(BaseArray<T> A) => binary("Subtract", default(T), A);

        public static RetLogical operator ==(BaseArray<T> A, BaseArray<T> B) => logical("EqualTo", A, B, c => c == 0);
        public static RetLogical operator !=(BaseArray<T> A, BaseArray<T> B) => logical("UnEqualTo", A, B, c => c != 0);
        public static RetLogical operator <(BaseArray<T> A, BaseArray<T> B) => compare(A, B, c => c < 0);
        public static RetLogical operator >(BaseArray<T> A, BaseArray<T> B) => compare(A, B, c => c > 0);
        public static RetLogical operator <=(BaseArray<T> A, BaseArray<T> B) => compare(A, B, c => c <= 0);
        public static RetLogical operator >=(BaseArray<T> A, BaseArray<T> B) => compare(A, B, c => c >= 0);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();
    }
}
