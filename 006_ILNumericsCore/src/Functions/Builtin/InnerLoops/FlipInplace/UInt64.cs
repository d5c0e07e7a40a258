using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// UInt64 flip along one axis in place. The inherited base implements it, so this type only
    /// binds ulong and its array and storage types.
    /// </summary>
    class UInt64 : UnaryInplaceAxisBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        #region singleton instance
        internal static UInt64 Instance = new UInt64();
        #endregion
    }
}
