using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Int32 flip along one axis in place. The inherited base implements it, so this type only
    /// binds int and its array and storage types.
    /// </summary>
    class Int32 : UnaryInplaceAxisBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        #region singleton instance
        internal static Int32 Instance = new Int32();
        #endregion
    }
}
