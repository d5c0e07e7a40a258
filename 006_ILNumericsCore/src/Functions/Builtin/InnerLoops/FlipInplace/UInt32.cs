using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// UInt32 flip along one axis in place. The inherited base implements it, so this type only
    /// binds uint and its array and storage types.
    /// </summary>
    class UInt32 : UnaryInplaceAxisBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>>
    {
        #region singleton instance
        internal static UInt32 Instance = new UInt32();
        #endregion
    }
}
