using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// Single running product. The output has the same size and type as the input.
    /// </summary>
    class Single : UnarySameTypeSameSizeBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        #region singleton instance
        internal static Single Instance = new Single();
        #endregion
        protected override float Operation(float previous, float next) => previous * next;
    }
}
