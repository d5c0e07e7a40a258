using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// Int32 running product. The output has the same size and type as the input.
    /// </summary>
    class Int32 : UnarySameTypeSameSizeBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        #region singleton instance
        internal static Int32 Instance = new Int32();
        #endregion
        protected override int Operation(int previous, int next) => previous * next;
    }
}
