using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Int64 flip along one axis in place. The inherited base implements it, so this type only
    /// binds long and its array and storage types.
    /// </summary>
    class Int64 : UnaryInplaceAxisBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        #region singleton instance
        internal static Int64 Instance = new Int64();
        #endregion
    }
}
