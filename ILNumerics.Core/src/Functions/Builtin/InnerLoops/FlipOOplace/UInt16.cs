using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipOOplace
{
    /// <summary>
    /// UInt16 flip that writes into separate output storage. The base copies it through descriptors
    /// that run backwards along the working dimension.
    /// </summary>
    class UInt16 : UnarySameTypeSameSizeBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        #region singleton instance
        internal static UInt16 Instance = new UInt16();
        #endregion
        protected override bool ReversesWorkDim => true;
    }
}
