using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipOOplace
{
    /// <summary>
    /// Byte flip that writes into separate output storage. The base copies it through descriptors that
    /// run backwards along the working dimension.
    /// </summary>
    class Byte : UnarySameTypeSameSizeBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        #region singleton instance
        internal static Byte Instance = new Byte();
        #endregion
        protected override bool ReversesWorkDim => true;
    }
}
