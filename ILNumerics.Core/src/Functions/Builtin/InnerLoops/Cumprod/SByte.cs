using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// SByte running product. The output has the same size and type as the input.
    /// </summary>
    class SByte : UnarySameTypeSameSizeBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        #region singleton instance
        internal static SByte Instance = new SByte();
        #endregion
        protected override sbyte Operation(sbyte previous, sbyte next) => (sbyte)(previous * next);
    }
}
