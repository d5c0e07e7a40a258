using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// SByte flip along one axis in place. The inherited base implements it, so this type only
    /// binds sbyte and its array and storage types.
    /// </summary>
    class SByte : UnaryInplaceAxisBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        #region singleton instance
        internal static SByte Instance = new SByte();
        #endregion
    }
}
