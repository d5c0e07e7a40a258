using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipOOplace
{
    /// <summary>
    /// SByte flip that writes into separate output storage. The base copies it through descriptors that
    /// run backwards along the working dimension.
    /// </summary>
    class SByte : UnarySameTypeSameSizeBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        #region singleton instance
        internal static SByte Instance = new SByte();
        #endregion
        protected override bool ReversesWorkDim => true;
    }
}
