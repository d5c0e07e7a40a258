using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumsum
{
    /// <summary>
    /// Single running sum. The output has the same size and type as the input, so the same-size
    /// base provides the whole kernel.
    /// </summary>
    class Single : UnarySameTypeSameSizeBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        #region singleton instance
        internal static Single Instance = new Single();
        #endregion
    }
}
