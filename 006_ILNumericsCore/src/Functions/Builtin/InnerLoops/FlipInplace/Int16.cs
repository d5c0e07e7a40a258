using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Int16 flip along one axis in place. The inherited base implements it, so this type only
    /// binds short and its array and storage types.
    /// </summary>
    class Int16 : UnaryInplaceAxisBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        #region singleton instance
        internal static Int16 Instance = new Int16();
        #endregion
    }
}
