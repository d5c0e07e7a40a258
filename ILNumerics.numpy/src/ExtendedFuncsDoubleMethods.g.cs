using System; using System.Collections.Generic;    using ILNumerics; using ILNumerics.Core; using ILNumerics.Core.Arrays; using ILNumerics.Core.Collections; using ILNumerics.Core.Comparer; using ILNumerics.Core.DebugTools; using ILNumerics.Core.Exceptions; using ILNumerics.Core.Runtime; using ILNumerics.Core.Runtime.ILThreadPool; using ILNumerics.Core.Runtime.Storage; using ILNumerics.Core.Settings; using ILNumerics.Core.StorageLayer; using ILNumerics.Core.Tools;  using static ILNumerics.Globals; using Math = System.Math;using ILNumerics.Core.StorageManagement; using ILNumerics.Core.Operations; using ILNumerics.Core.Operations.Views; using ILNumerics.Core.Operations.Elementwise; using ILNumerics.Core.Operations.Elementwise.Arguments; using ILNumerics.Core.Operations.Elementwise.Arguments.ReductionOperatorArguments; using ILNumerics.Core.Operations.LinearElementwise; using ILNumerics.Core.Operations.LinearElementwise.Arguments; using ILNumerics.Core.Operations.LinearElementwise.Arguments.BinaryOperatorArguments; using ILNumerics.Core.Operations.LinearElementwise.Arguments.BinaryOperatorArguments.Specializations; using ILNumerics.Core.Operations.LinearElementwise.Arguments.ReductionOperatorArguments; 

namespace ILNumerics { public static partial class ExtensionMethods {

        public static RetArray<double> cumprod<IndT>(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<double> cumprod(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<double> mean<IndT>(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<double> mean(this ConcreteArray<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<fcomplex> mean<IndT>(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<fcomplex> mean(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<fcomplex> mean(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<complex> mean<IndT>(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<complex> mean(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<complex> mean(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

        public static RetArray<float> mean<IndT>(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.mean<IndT>(A, axes, keepdims);
        }

        public static RetArray<float> mean(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<long>(A, null, keepdims);
        }

        public static RetArray<float> mean(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.mean<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

} }
