using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// Int64 running product. The output has the same size and type as the input.
    /// </summary>
    class Int64 : UnarySameTypeSameSizeBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        #region singleton instance
        internal static Int64 Instance = new Int64();
        #endregion
        protected override long Operation(long previous, long next) => previous * next;
    }
}
