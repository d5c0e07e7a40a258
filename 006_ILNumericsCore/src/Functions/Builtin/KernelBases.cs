using System;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin
{
    // The base classes of the inner loops in InnerLoops/<Operation>/<Type>.cs. Each derived class is a
    // singleton (Instance) and overrides the kernel method that its base declares.

    /// <summary>Unary element-wise operation whose result has the input type; it may reuse the input storage.</summary>
    public abstract partial class UnaryBaseInPlace<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public abstract void Strided64(StorageT A, StorageT Out);
    }

    /// <summary>Unary element-wise operation from one element type to another.</summary>
    public abstract partial class UnaryBaseOutOfPlace<T, LocalT, InT, OutT, RetT, StorageT, T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
    {
        public abstract void Strided64(StorageT A, StorageT2 Out);
    }

    /// <summary>Unary element-wise operation that always works in place of its input.</summary>
    public abstract partial class UnaryBaseInPlaceOnly<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public abstract void Strided64(StorageT A, RetT Out);
    }

    /// <summary>Fills an array in place from two scalar parameters.</summary>
    public abstract partial class UnaryBaseInPlaceParameterized2<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public abstract unsafe void Continous64Inplace(byte* pIn, long start, long len, T first, T step);
    }

    /// <summary>Reduces all elements of an array to one element of another type.</summary>
    public abstract partial class AccumulatingAllBase<T, LocalT, InT, OutT, RetT, StorageT, T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
    {
        internal abstract void Strided(StorageT A, StorageT2 Ret);
    }

    /// <summary>Reduces an array along its working dimension to the same element type.</summary>
    public abstract partial class ReduceSameTypeBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public abstract unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut);
    }

    /// <summary>Reduces an array along its working dimension and also gives the indices of the results.</summary>
    public abstract partial class ReduceSameTypeBaseIndices<T, LocalT, InT, OutT, RetT, StorageT> : ReduceSameTypeBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public abstract unsafe void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut);
    }

    /// <summary>Reduces an array along its working dimension to another element type.</summary>
    public abstract partial class ReduceOtherTypeBase<T, LocalT, InT, OutT, RetT, StorageT, T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
    {
        public abstract unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut, long* nrTrues);
    }

    /// <summary>Operation along the working dimension whose result has the input type and size.</summary>
    public abstract partial class UnarySameTypeSameSizeBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public virtual unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) { }
    }

    /// <summary>Operation along the working dimension whose result has the input type and another length along that dimension.</summary>
    public abstract partial class UnarySameTypeDiffBase<T, LocalT, InT, OutT, RetT, StorageT> : UnarySameTypeSameSizeBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        protected virtual long determineWorkDimLength(long v) => v;
    }

    /// <summary>Operation in place along an axis of a mutable array.</summary>
    public abstract partial class UnaryInplaceAxisBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Operation in place along an axis of a mutable array that also gives indices.</summary>
    public abstract partial class UnaryInplaceAxisIndicesBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Unary element-wise test giving a logical array.</summary>
    public abstract partial class UnaryBaseOutOfPlaceLogical<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Unary element-wise operation with one parameter.</summary>
    public abstract partial class UnaryBaseOOPlaceParameter1<T, LocalT, InT, OutT, RetT, StorageT, P1>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting, whose result has the input type.</summary>
    public abstract partial class BroadcastingBinaryBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting, whose result has another element type.</summary>
    public abstract partial class BroadcastingOtherTypeBase<T, LocalT, InT, OutT, RetT, StorageT, T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
    {
    }

    /// <summary>Binary element-wise comparison with broadcasting, giving a logical array.</summary>
    public abstract partial class BroadcastingLogicalBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function.</summary>
    public abstract partial class BroadcastingBinaryGenericBase<T, LocalT, InT, OutT, RetT, StorageT, FuncT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_SS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_SC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_CS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_CC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_SS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_SC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_CS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_CC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
        where LocalT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where InT1 : Immutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where OutT1 : Mutable<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where RetT1 : ConcreteRetArray<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>
        where StorageT1 : BaseStorage<T1, LocalT1, InT1, OutT1, RetT1, StorageT1>, new()
        where LocalT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where InT2 : Immutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where OutT2 : Mutable<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where RetT2 : ConcreteRetArray<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>
        where StorageT2 : BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>, new()
        where LocalT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where InT3 : Immutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where OutT3 : Mutable<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where RetT3 : ConcreteRetArray<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>
        where StorageT3 : BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>, new()
    {
    }
}
