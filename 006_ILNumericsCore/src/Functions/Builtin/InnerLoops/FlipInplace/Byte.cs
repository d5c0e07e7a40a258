using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Byte flip along one axis in place. The inherited base implements it, so this type only binds
    /// byte and its array and storage types.
    /// </summary>
    class Byte : UnaryInplaceAxisBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        #region singleton instance
        internal static Byte Instance = new Byte();
        #endregion
    }
}
