using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumsum
{
    /// <summary>
    /// UInt32 running sum. The output has the same size and type as the input.
    /// </summary>
    class UInt32 : UnarySameTypeSameSizeBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>>
    {
        #region singleton instance
        internal static UInt32 Instance = new UInt32();
        #endregion
        protected override uint Operation(uint previous, uint next) => previous + next;
    }
}
