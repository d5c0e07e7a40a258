using System; using System.Collections.Generic;    using ILNumerics; using ILNumerics.Core; using ILNumerics.Core.Arrays; using ILNumerics.Core.Collections; using ILNumerics.Core.Comparer; using ILNumerics.Core.DebugTools; using ILNumerics.Core.Exceptions; using ILNumerics.Core.Runtime; using ILNumerics.Core.Runtime.ILThreadPool; using ILNumerics.Core.Runtime.Storage; using ILNumerics.Core.Settings; using ILNumerics.Core.StorageLayer; using ILNumerics.Core.Tools;  using static ILNumerics.Globals; using Math = System.Math;using ILNumerics.Core.StorageManagement; using ILNumerics.Core.Operations; using ILNumerics.Core.Operations.Views; using ILNumerics.Core.Operations.Elementwise; using ILNumerics.Core.Operations.Elementwise.Arguments; using ILNumerics.Core.Operations.Elementwise.Arguments.ReductionOperatorArguments; using ILNumerics.Core.Operations.LinearElementwise; using ILNumerics.Core.Operations.LinearElementwise.Arguments; using ILNumerics.Core.Operations.LinearElementwise.Arguments.BinaryOperatorArguments; using ILNumerics.Core.Operations.LinearElementwise.Arguments.BinaryOperatorArguments.Specializations; using ILNumerics.Core.Operations.LinearElementwise.Arguments.ReductionOperatorArguments; 

namespace ILNumerics { public static partial class ExtensionMethods {

        public static RetArray<float> cumprod<IndT>(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, IndT axis) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.cumprod<IndT>(A, axis);
        }

        public static RetArray<float> cumprod(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A) {
            return Core.Functions.Builtin.numpyInternal.cumprod<long>(A, null);
        }

        public static RetArray<float> prod<IndT>(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, BaseArray<IndT> axes = null, bool keepdims = false) where IndT : struct, IConvertible{
            return Core.Functions.Builtin.numpyInternal.prod<IndT>(A, axes, keepdims);
        }

        public static RetArray<float> prod(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.prod<long>(A, null, keepdims);
        }

        public static RetArray<float> prod(this ConcreteArray<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> A, int axis, bool keepdims = false) {
            return Core.Functions.Builtin.numpyInternal.prod<int>(A, Core.Functions.Builtin.MathInternal.vector(axis), keepdims);
        }

} }
