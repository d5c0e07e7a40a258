using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// Double running product. The output has the same size and element type as the input.
    /// </summary>
    class Double : UnarySameTypeSameSizeBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        #region singleton instance
        internal static Double Instance = new Double();
        #endregion
        protected override double Operation(double previous, double next) => previous * next;
    }
}
