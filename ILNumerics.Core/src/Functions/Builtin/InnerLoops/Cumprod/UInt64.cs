using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// UInt64 running product. The output has the same size and type as the input.
    /// </summary>
    class UInt64 : UnarySameTypeSameSizeBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        #region singleton instance
        internal static UInt64 Instance = new UInt64();
        #endregion
        protected override ulong Operation(ulong previous, ulong next) => previous * next;
    }
}
