using System; using System.Collections.Generic;    using ILNumerics; using ILNumerics.Core; using ILNumerics.Core.Arrays; using ILNumerics.Core.Collections; using ILNumerics.Core.Comparer; using ILNumerics.Core.DebugTools; using ILNumerics.Core.Exceptions; using ILNumerics.Core.Runtime; using ILNumerics.Core.Runtime.ILThreadPool; using ILNumerics.Core.Runtime.Storage; using ILNumerics.Core.Settings; using ILNumerics.Core.StorageLayer; using ILNumerics.Core.Tools;  using static ILNumerics.Globals; using Math = System.Math;using ILNumerics.Core.StorageManagement; using ILNumerics.Core.Operations; using ILNumerics.Core.Operations.Views; using ILNumerics.Core.Operations.Elementwise; using ILNumerics.Core.Operations.Elementwise.Arguments; using ILNumerics.Core.Operations.Elementwise.Arguments.ReductionOperatorArguments; using ILNumerics.Core.Operations.LinearElementwise; using ILNumerics.Core.Operations.LinearElementwise.Arguments; using ILNumerics.Core.Operations.LinearElementwise.Arguments.BinaryOperatorArguments; using ILNumerics.Core.Operations.LinearElementwise.Arguments.BinaryOperatorArguments.Specializations; using ILNumerics.Core.Operations.LinearElementwise.Arguments.ReductionOperatorArguments; 

namespace ILNumerics { public static partial class ExtensionMethods {

        public static RetArray<fcomplex> prod(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.prod<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<complex> prod<IndT>(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.prod<IndT>(A, axes, keepdims);
        }

        public static RetArray<complex> prod(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);
        }

        public static RetArray<complex> prod(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.prod<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<ulong> cumprod<IndT>(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<ulong> cumprod(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<long> cumprod<IndT>(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<long> cumprod(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<uint> cumprod<IndT>(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<uint> cumprod(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<int> cumprod<IndT>(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<int> cumprod(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<ushort> cumprod<IndT>(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<ushort> cumprod(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<short> cumprod<IndT>(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<short> cumprod(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<byte> cumprod<IndT>(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<byte> cumprod(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<sbyte> cumprod<IndT>(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<sbyte> cumprod(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<fcomplex> cumprod<IndT>(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<fcomplex> cumprod(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<complex> cumprod<IndT>(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<complex> cumprod(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

} }
