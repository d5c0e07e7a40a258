using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin
{
    // The base classes of the inner loops in InnerLoops/<Operation>/<Type>.cs. Each derived class is a
    // singleton (Instance) and overrides the kernel method that its base declares. The bases take the
    // input storages, allocate the output and call that method; every entry point is named operate.
    //
    // Element-wise results are dense, column-major (the unary ones keep a row-major input's order).
    // Broadcasting stretches dimensions of length 1 (numpy rules); other length mismatches throw.
    //
    // Operations along a working dimension describe their storages by a block of longs (BSD): [0] the
    // number of dimensions d, [2] the byte offset of the first element, [3, 3 + d) the lengths minus
    // one and [3 + d, 3 + 2d) the byte strides, the working dimension last. The kernels walk len lines
    // along it, beginning at line start (the lines counted over the other dimensions, the first one
    // fastest). For the *Indices kernels the index block (same layout) follows the output block, and
    // len counts the lines after the first one.

    /// <summary>Unary element-wise operation whose result has the input type; it may reuse the input storage.</summary>
    public abstract partial class UnaryBaseInPlace<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        public abstract void Strided64(StorageT A, StorageT Out);

        /// <summary>The operation on every element of A. With <paramref name="inplace"/> a dense A is
        /// overwritten and returned; else the result is a new dense storage in A's order.</summary>
        public StorageT operate(StorageT A, bool inplace = false)
        {
            var Out = inplace && A.S.StorageOrder != StorageOrders.Other ? A : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(KernelHelpers.Dense(A.S));
            if (A.S.NumberOfElements > 0) Strided64(A, Out);
            return Out;
        }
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

        /// <summary>The operation on every element of A, into a new dense storage in A's order.</summary>
        public StorageT2 operate(StorageT A)
        {
            var Out = BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>.Create(KernelHelpers.Dense(A.S));
            if (A.S.NumberOfElements > 0) Strided64(A, Out);
            return Out;
        }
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

        /// <summary>The operation in place of A's elements; a strided A is first copied to a new dense
        /// storage, which is then worked on. Returns an array over the storage worked on.</summary>
        public RetT operate(StorageT A)
        {
            if (A.S.StorageOrder == StorageOrders.Other)
            {
                var dense = BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(KernelHelpers.Dense(A.S));
                var a = new Elements<T>(A.Handles[0]);
                var d = new Elements<T>(dense.Handles[0]);
                long r = 0;
                foreach (long i in A.S.Iterate(StorageOrders.ColumnMajor)) d[r++] = a[i];
                A = dense;
            }
            var Out = A.RetArray;
            if (A.S.NumberOfElements > 0) Strided64(A, Out);
            return Out;
        }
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

        /// <summary>Writes first, first + step, first + 2 step, ... into A in its storage order and returns
        /// A; a strided A gets a new dense storage of its size, which is returned.</summary>
        public unsafe StorageT operate(StorageT A, T first, T step)
        {
            var Out = A.S.StorageOrder != StorageOrders.Other ? A : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(KernelHelpers.Dense(A.S));
            if (Out.S.NumberOfElements > 0)
                Continous64Inplace((byte*)Out.Handles[0].Pointer + Out.S.BaseOffset * Unsafe.SizeOf<T>(), 0, Out.S.NumberOfElements, first, step);
            return Out;
        }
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

        /// <summary>The reduction of all elements of A (empty A included), as a new 1 x 1 storage.</summary>
        public StorageT2 operate(StorageT A)
        {
            var Ret = BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>.Create(new Size(1, 1));
            Strided(A, Ret);
            return Ret;
        }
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

        /// <summary>The reduction of A along <paramref name="dim"/>: a new dense storage of A's size with
        /// length 1 along dim. Where dim has length 0 the result holds zeros (the kernel is not called).</summary>
        public unsafe StorageT operate(StorageT A, int dim)
        {
            var w = new WorkDim(A.S, dim);
            var Out = BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(w.Resize(A.S, 1));
            if (w.Outer > 0 && w.Length > 0)
                fixed (long* bsdIn = w.Bsd(A.S, Unsafe.SizeOf<T>()), bsdOut = w.Bsd(Out.S, Unsafe.SizeOf<T>()))
                    Strided64((byte*)A.Handles[0].Pointer, (byte*)Out.Handles[0].Pointer, 0, w.Outer, bsdIn, bsdOut);
            return Out;
        }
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

        /// <summary>As operate(A, dim); <paramref name="indices"/> receives the position along dim of each
        /// result (same size as the result).</summary>
        public unsafe StorageT operate(StorageT A, int dim, out Storage<long> indices)
        {
            var w = new WorkDim(A.S, dim);
            var Out = BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(w.Resize(A.S, 1));
            indices = Storage<long>.Create(w.Resize(A.S, 1));
            if (w.Outer > 0 && w.Length > 0)
                fixed (long* bsdIn = w.Bsd(A.S, Unsafe.SizeOf<T>()), bsdOut = w.Bsd(Out.S, Unsafe.SizeOf<T>()).Concat(w.Bsd(indices.S, sizeof(long))).ToArray())
                    Strided64Indices((byte*)A.Handles[0].Pointer, (byte*)Out.Handles[0].Pointer, (byte*)indices.Handles[0].Pointer, 0, w.Outer - 1, bsdIn, bsdOut);
            return Out;
        }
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

        /// <summary>The reduction of A along <paramref name="dim"/> (see ReduceSameTypeBase.operate).</summary>
        public StorageT2 operate(StorageT A, int dim) => operate(A, dim, out _);

        /// <summary>As operate(A, dim); <paramref name="nrTrues"/> receives the number of non-zero results.</summary>
        public unsafe StorageT2 operate(StorageT A, int dim, out long nrTrues)
        {
            var w = new WorkDim(A.S, dim);
            var Out = BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>.Create(w.Resize(A.S, 1));
            long trues = 0;
            if (w.Outer > 0 && w.Length > 0)
                fixed (long* bsdIn = w.Bsd(A.S, Unsafe.SizeOf<T>()), bsdOut = w.Bsd(Out.S, Unsafe.SizeOf<T2>()))
                    Strided64((byte*)A.Handles[0].Pointer, (byte*)Out.Handles[0].Pointer, 0, w.Outer, bsdIn, bsdOut, &trues);
            nrTrues = trues;
            return Out;
        }
    }

    /// <summary>Operation along the working dimension whose result has the input type and size.</summary>
    public abstract partial class UnarySameTypeSameSizeBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        /// <summary>The result's length along the working dimension for the input's length <paramref name="v"/>.</summary>
        protected virtual long determineWorkDimLength(long v) => v;

        /// <summary>True for operations that reverse the working dimension: the kernel then copies all
        /// elements (len of them, from start), its descriptors holding the dimensions in their order plus
        /// a last one of length 1, and the output's descriptor runs backwards along the working dimension.</summary>
        protected virtual bool ReversesWorkDim => false;

        /// <summary>The next result along a line from the previous result and the next input element
        /// (for UnarySameTypeDiffBase: from two neighbouring input elements). The first result of a
        /// line is its first element.</summary>
        protected virtual T Operation(T previous, T next) => next;

        /// <summary>A's lines along <paramref name="dim"/> worked on into a new dense storage.</summary>
        public unsafe StorageT operate(StorageT A, int dim)
        {
            var w = new WorkDim(A.S, ReversesWorkDim ? Math.Max((int)A.S.NumberOfDimensions, dim + 1) : dim);
            var Out = BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(w.Resize(A.S, determineWorkDimLength(w.Length)));
            if (Out.S.NumberOfElements == 0) return Out;
            long[] bsdOut = w.Bsd(Out.S, Unsafe.SizeOf<T>());
            if (ReversesWorkDim)
            {
                long d = bsdOut[0], stride = bsdOut[3 + d + dim];
                bsdOut[2] += (A.S[dim] - 1) * stride;
                bsdOut[3 + d + dim] = -stride;
            }
            fixed (long* pIn = w.Bsd(A.S, Unsafe.SizeOf<T>()), pOut = bsdOut)
                Strided64((byte*)A.Handles[0].Pointer, (byte*)Out.Handles[0].Pointer, 0, w.Outer, pIn, pOut);
            return Out;
        }

        /// <summary>Walks len lines from line start and hands each one to Strided64Line.</summary>
        public virtual unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            int d = (int)*bsdIn - 1;
            long* lastIdx = bsdIn + 3;
            long* stridesIn = bsdIn + 4 + d, stridesOut = bsdOut + 4 + d;
            long* idx = stackalloc long[Math.Max(d, 1)];
            pSrc += bsdIn[2];
            pDest += bsdOut[2];
            for (int k = 0; k < d; k++)
            {
                idx[k] = start % (lastIdx[k] + 1);
                start /= lastIdx[k] + 1;
                pSrc += idx[k] * stridesIn[k];
                pDest += idx[k] * stridesOut[k];
            }
            while (true)
            {
                Strided64Line(pSrc, pDest, bsdOut[3 + d] + 1, stridesIn[d], stridesOut[d]);
                if (--len == 0) break;
                for (int k = 0; k < d; k++)
                {
                    if (idx[k] < lastIdx[k])
                    {
                        pSrc += stridesIn[k];
                        pDest += stridesOut[k];
                        idx[k]++;
                        break;
                    }
                    pSrc -= stridesIn[k] * lastIdx[k];
                    pDest -= stridesOut[k] * lastIdx[k];
                    idx[k] = 0;
                }
            }
        }

        /// <summary>One line: the running result of Operation.</summary>
        protected virtual unsafe void Strided64Line(byte* pSrc, byte* pDest, long lenOut, long strideIn, long strideOut)
        {
            T acc = Unsafe.Read<T>(pSrc);
            Unsafe.Write(pDest, acc);
            for (long j = 1; j < lenOut; j++)
            {
                acc = Operation(acc, Unsafe.Read<T>(pSrc + j * strideIn));
                Unsafe.Write(pDest + j * strideOut, acc);
            }
        }
    }

    /// <summary>Operation along the working dimension whose result has the input type and another length along that dimension.</summary>
    public abstract partial class UnarySameTypeDiffBase<T, LocalT, InT, OutT, RetT, StorageT> : UnarySameTypeSameSizeBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        /// <summary>One line: Operation of each pair of neighbouring elements.</summary>
        protected override unsafe void Strided64Line(byte* pSrc, byte* pDest, long lenOut, long strideIn, long strideOut)
        {
            for (long j = 0; j < lenOut; j++)
                Unsafe.Write(pDest + j * strideOut, Operation(Unsafe.Read<T>(pSrc + j * strideIn), Unsafe.Read<T>(pSrc + (j + 1) * strideIn)));
        }
    }

    /// <summary>Operation in place along an axis of a mutable array.</summary>
    public abstract partial class UnaryInplaceAxisBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        /// <summary>Works on the len elements of one line, inc elements apart.</summary>
        public abstract unsafe void Strided64(byte* pLine, long len, long inc);

        /// <summary>Works on A's elements in place, each line along <paramref name="axis"/> on its own.</summary>
        public void operate(Mutable<T, LocalT, InT, OutT, RetT, StorageT> A, int axis) => operate(A.Storage, axis);

        public unsafe void operate(StorageT A, int axis)
        {
            long len = A.S[axis];
            if (len < 2) return;
            byte* p = (byte*)A.Handles[0].Pointer;
            foreach (long first in KernelHelpers.LineStarts(A.S, axis))
                Strided64(p + first * Unsafe.SizeOf<T>(), len, A.S.GetStride(axis));
        }

        /// <summary>Reverses the len elements of a line.</summary>
        protected static unsafe void Reverse<U>(U* pLine, long len, long inc) where U : unmanaged
        {
            for (long lo = 0, hi = (len - 1) * inc; lo < hi; lo += inc, hi -= inc)
                (pLine[lo], pLine[hi]) = (pLine[hi], pLine[lo]);
        }
    }

    /// <summary>Operation in place along an axis of a mutable array that also gives indices.</summary>
    public abstract partial class UnaryInplaceAxisIndicesBase<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        /// <summary>Works on the len elements of one line, inc elements apart, moving the indices at
        /// pIndices (the same distances apart) along with them.</summary>
        public abstract unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc);

        /// <summary>Works on A's elements in place, each line along <paramref name="axis"/> on its own.
        /// Returns where each element came from: its former position along axis. The indices have A's
        /// size and strides (so they are dense when A is).</summary>
        public Storage<long> operate(Mutable<T, LocalT, InT, OutT, RetT, StorageT> A, int axis) => operate(A.Storage, axis);

        public unsafe Storage<long> operate(StorageT A, int axis)
        {
            int n = (int)A.S.NumberOfDimensions;
            var indices = Storage<long>.Create(new Size(0, KernelHelpers.Dims(A.S, n), Enumerable.Range(0, n).Select(A.S.GetStride).ToArray()));
            long len = A.S[axis], inc = A.S.GetStride(axis);
            byte* p = (byte*)A.Handles[0].Pointer;
            foreach (long first in KernelHelpers.LineStarts(A.S, axis))
            {
                long* pIndices = (long*)indices.Handles[0].Pointer + first - A.S.BaseOffset;
                for (long k = 0; k < len; k++) pIndices[k * inc] = k;
                if (len > 1) Strided64(p + first * Unsafe.SizeOf<T>(), pIndices, len, inc);
            }
            return indices;
        }
    }

    /// <summary>Unary element-wise test giving a logical array.</summary>
    public abstract partial class UnaryBaseOutOfPlaceLogical<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        protected abstract bool Operation(T a);

        /// <summary>The test of every element of A, into a new dense logical storage.</summary>
        public LogicalStorage operate(StorageT A)
        {
            var Out = LogicalStorage.Create(new Size(KernelHelpers.Dims(A.S, (int)A.S.NumberOfDimensions)));
            var a = new Elements<T>(A.Handles[0]);
            var o = new Elements<bool>(Out.Handles[0]);
            long r = 0;
            foreach (long i in A.S.Iterate(StorageOrders.ColumnMajor)) o[r++] = Operation(a[i]);
            return Out;
        }
    }

    /// <summary>Unary element-wise operation with one parameter.</summary>
    public abstract partial class UnaryBaseOOPlaceParameter1<T, LocalT, InT, OutT, RetT, StorageT, P1>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        protected abstract T Operation(T a, P1 parameter);

        /// <summary>The operation on every element of A with <paramref name="parameter"/>, into a new dense storage.</summary>
        public StorageT operate(StorageT A, P1 parameter)
        {
            var Out = BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(new Size(KernelHelpers.Dims(A.S, (int)A.S.NumberOfDimensions)));
            var a = new Elements<T>(A.Handles[0]);
            var o = new Elements<T>(Out.Handles[0]);
            long r = 0;
            foreach (long i in A.S.Iterate(StorageOrders.ColumnMajor)) o[r++] = Operation(a[i], parameter);
            return Out;
        }
    }

    /// <summary>Binary element-wise operation with broadcasting, whose result has the input type.</summary>
    public abstract partial class BroadcastingBinaryBase<T, LocalT, InT, OutT, RetT, StorageT> : BroadcastingOtherTypeBase<T, LocalT, InT, OutT, RetT, StorageT, T, LocalT, InT, OutT, RetT, StorageT>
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
        protected abstract T2 Operation(T a, T b);

        /// <summary>The operation on the elements of A and B, broadcast to a common size, into a new dense storage.</summary>
        public StorageT2 operate(StorageT A, StorageT B)
        {
            var Out = BaseStorage<T2, LocalT2, InT2, OutT2, RetT2, StorageT2>.Create(KernelHelpers.Broadcast(A.S, B.S));
            var a = new Elements<T>(A.Handles[0]);
            var b = new Elements<T>(B.Handles[0]);
            var o = new Elements<T2>(Out.Handles[0]);
            long r = 0;
            foreach (var (i, j) in KernelHelpers.Pairs(A.S, B.S, Out.S)) o[r++] = Operation(a[i], b[j]);
            return Out;
        }
    }

    /// <summary>Binary element-wise comparison with broadcasting, giving a logical array.</summary>
    public abstract partial class BroadcastingLogicalBase<T, LocalT, InT, OutT, RetT, StorageT> : BroadcastingOtherTypeBase<T, LocalT, InT, OutT, RetT, StorageT, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function.</summary>
    public abstract partial class BroadcastingBinaryGenericBase<T, LocalT, InT, OutT, RetT, StorageT, FuncT> : BroadcastingBinaryMultiGenericBase<T, LocalT, InT, OutT, RetT, StorageT, T, LocalT, InT, OutT, RetT, StorageT, T, LocalT, InT, OutT, RetT, StorageT, FuncT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both
    /// elements (Func&lt;T1, T2, T3&gt;) or of both elements and the result's sequential index
    /// (Func&lt;T1, T2, long, T3&gt;).</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
        /// <summary>The function of the elements of A and B, broadcast to a common size, into a new dense storage.</summary>
        public StorageT3 operate(StorageT1 A, StorageT2 B, FuncT func)
        {
            var Out = BaseStorage<T3, LocalT3, InT3, OutT3, RetT3, StorageT3>.Create(KernelHelpers.Broadcast(A.S, B.S));
            var f = func as Func<T1, T2, T3>;
            var g = func as Func<T1, T2, long, T3>;
            var a = new Elements<T1>(A.Handles[0]);
            var b = new Elements<T2>(B.Handles[0]);
            var o = new Elements<T3>(Out.Handles[0]);
            long r = 0;
            foreach (var (i, j) in KernelHelpers.Pairs(A.S, B.S, Out.S))
            {
                o[r] = f != null ? f(a[i], b[j]) : g(a[i], b[j], r);
                r++;
            }
            return Out;
        }
    }

    /// <summary>Binary element-wise operation with broadcasting that applies a user function of both elements and the index.</summary>
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_SS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_SC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_CS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_S_CC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_SS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_SC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_CS<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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
    public abstract partial class BroadcastingBinaryMultiGenericBase_C_CC<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT> : BroadcastingBinaryMultiGenericBase<T1, LocalT1, InT1, OutT1, RetT1, StorageT1, T2, LocalT2, InT2, OutT2, RetT2, StorageT2, T3, LocalT3, InT3, OutT3, RetT3, StorageT3, FuncT>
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

    /// <summary>Elements of a memory handle, addressed by element offset: host memory or, for element
    /// types that hold references, the managed array.</summary>
    internal readonly unsafe struct Elements<T>
    {
        readonly T[] m_data;
        readonly byte* m_pointer;

        internal Elements(MemoryHandle handle)
        {
            m_data = (handle as ManagedHostHandle<T>)?.Data;
            m_pointer = (byte*)handle.Pointer;
        }

        internal ref T this[long offset] => ref (m_data != null ? ref m_data[offset] : ref Unsafe.Add(ref Unsafe.AsRef<T>(m_pointer), (nint)offset));
    }

    /// <summary>A working dimension of a size: the order of the dimensions that puts it last, its length
    /// and the number of lines along it.</summary>
    internal sealed class WorkDim
    {
        readonly int m_dim;
        readonly int[] m_order;
        internal readonly long Length;
        internal readonly long Outer = 1;

        internal WorkDim(Size s, int dim)
        {
            int n = Math.Max((int)s.NumberOfDimensions, dim + 1);
            m_dim = dim;
            m_order = Enumerable.Range(0, n).Where(d => d != dim).Append(dim).ToArray();
            Length = s[dim];
            for (int d = 0; d < n - 1; d++) Outer *= s[m_order[d]];
        }

        /// <summary>A dense column-major size like s with length <paramref name="len"/> along the working dimension.</summary>
        internal Size Resize(Size s, long len)
        {
            var dims = KernelHelpers.Dims(s, m_order.Length);
            dims[m_dim] = len;
            return new Size(dims);
        }

        /// <summary>The descriptor of s (see the top of this file) for elements of <paramref name="sizeOfT"/> bytes.</summary>
        internal long[] Bsd(Size s, long sizeOfT)
        {
            int d = m_order.Length;
            var bsd = new long[3 + 2 * d];
            bsd[0] = d;
            bsd[2] = s.BaseOffset * sizeOfT;
            for (int k = 0; k < d; k++)
            {
                bsd[3 + k] = s[m_order[k]] - 1;
                bsd[3 + d + k] = s.GetStride(m_order[k]) * sizeOfT;
            }
            return bsd;
        }
    }

    internal static class KernelHelpers
    {
        /// <summary>The first <paramref name="n"/> dimension lengths of s (1 beyond its dimensions).</summary>
        internal static long[] Dims(Size s, int n)
        {
            var dims = new long[n];
            for (int d = 0; d < n; d++) dims[d] = s[d];
            return dims;
        }

        /// <summary>A dense size of s's lengths: row-major if s is, column-major otherwise.</summary>
        internal static Size Dense(Size s)
            => Size.Dense(Dims(s, (int)s.NumberOfDimensions), s.StorageOrder == StorageOrders.RowMajor ? StorageOrders.RowMajor : StorageOrders.ColumnMajor);

        /// <summary>The size that a and b broadcast to: dimensions of length 1 stretch to the other's length.</summary>
        internal static Size Broadcast(Size a, Size b)
        {
            var dims = new long[Math.Max(a.NumberOfDimensions, b.NumberOfDimensions)];
            for (int d = 0; d < dims.Length; d++)
            {
                if (a[d] != b[d] && a[d] != 1 && b[d] != 1)
                    throw new ArgumentException($"Sizes {a} and {b} do not broadcast: dimension {d} has lengths {a[d]} and {b[d]}.");
                dims[d] = a[d] == 1 ? b[d] : a[d];
            }
            return new Size(dims);
        }

        /// <summary>The element offsets of a and b, stretched to the size <paramref name="to"/>, pairwise in column-major order.</summary>
        internal static IEnumerable<(long, long)> Pairs(Size a, Size b, Size to)
        {
            using var j = Stretch(b, to).Iterate(StorageOrders.ColumnMajor).GetEnumerator();
            foreach (long i in Stretch(a, to).Iterate(StorageOrders.ColumnMajor))
            {
                j.MoveNext();
                yield return (i, j.Current);
            }
        }

        /// <summary>s seen with the lengths of <paramref name="to"/>: stride 0 along the dimensions it stretches.</summary>
        static Size Stretch(Size s, Size to)
        {
            var dims = Dims(to, (int)to.NumberOfDimensions);
            var strides = new long[dims.Length];
            for (int d = 0; d < dims.Length; d++) strides[d] = s[d] == dims[d] ? s.GetStride(d) : 0;
            return new Size(s.BaseOffset, dims, strides);
        }

        /// <summary>Offsets of the first elements of s's lines along <paramref name="axis"/>.</summary>
        internal static IEnumerable<long> LineStarts(Size s, int axis)
        {
            int n = Math.Max((int)s.NumberOfDimensions, axis + 1);
            var dims = Dims(s, n);
            dims[axis] = 1;
            return new Size(s.BaseOffset, dims, Enumerable.Range(0, n).Select(s.GetStride).ToArray()).Iterate(StorageOrders.ColumnMajor);
        }
    }

    /// <summary>Element operations of the kernels that the number types don't offer as operators.</summary>
    internal static class KernelMath
    {
        /// <summary>a modulo b, with the sign of b (a - floor(a / b) * b); a for b = 0.</summary>
        internal static T Mod<T>(T a, T b) where T : INumber<T>
        {
            if (T.IsZero(b)) return a;
            // x mod -1 is 0; computing it would overflow for the smallest signed integer.
            if (T.IsNegative(b) && T.IsZero(b + T.One) && T.IsInteger(a)) return T.Zero;
            T r = a % b;
            return !T.IsZero(r) && T.IsNegative(r) != T.IsNegative(b) ? r + b : r;
        }

        /// <summary>a to the power of b by repeated squaring, wrapping around on overflow; a negative b
        /// gives the integer part of the power.</summary>
        internal static T Pow<T>(T a, T b) where T : IBinaryInteger<T>
        {
            if (T.IsNegative(b)) return T.CreateSaturating(Math.Truncate(Math.Pow(double.CreateTruncating(a), double.CreateTruncating(b))));
            T r = T.One;
            for (; !T.IsZero(b); b >>= 1, a *= a)
                if (T.IsOddInteger(b)) r *= a;
            return r;
        }

        /// <summary>a / b truncated and clamped to the type's limits; x / 0 is the limit of x's sign, 0 / 0 is 0.</summary>
        internal static T DivideSat<T>(T a, T b) where T : IBinaryInteger<T>, IMinMaxValue<T>
        {
            if (T.IsZero(b)) return T.IsZero(a) ? T.Zero : T.IsNegative(a) ? T.MinValue : T.MaxValue;
            return T.CreateSaturating(Int128.CreateTruncating(a) / Int128.CreateTruncating(b));
        }

        internal static complex Divide(complex a, complex b) => c(n(a) / n(b));
        internal static complex Pow(complex a, complex b) => c(System.Numerics.Complex.Pow(n(a), n(b)));
        internal static fcomplex Divide(fcomplex a, fcomplex b) => (fcomplex)Divide((complex)a, (complex)b);
        internal static fcomplex Pow(fcomplex a, fcomplex b) => (fcomplex)Pow((complex)a, (complex)b);

        static System.Numerics.Complex n(complex x) => new System.Numerics.Complex(x.real, x.imag);
        static complex c(System.Numerics.Complex z) => new complex(z.Real, z.Imaginary);
    }
}
