using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipOOplace
{
    /// <summary>
    /// Int16 flip that writes into separate output storage. The base copies it through descriptors that
    /// run backwards along the working dimension.
    /// </summary>
    class Int16 : UnarySameTypeSameSizeBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        #region singleton instance
        internal static Int16 Instance = new Int16();
        #endregion
        protected override bool ReversesWorkDim => true;
    }
}
