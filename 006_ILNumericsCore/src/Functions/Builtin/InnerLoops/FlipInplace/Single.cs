using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Single flip along one axis in place. The inherited base implements it, so this type only
    /// binds float and its array and storage types.
    /// </summary>
    class Single : UnaryInplaceAxisBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        #region singleton instance
        internal static Single Instance = new Single();
        #endregion
    }
}
