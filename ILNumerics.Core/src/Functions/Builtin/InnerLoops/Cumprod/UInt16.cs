using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// UInt16 running product. The output has the same size and element type as the input.
    /// </summary>
    class UInt16 : UnarySameTypeSameSizeBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        #region singleton instance
        internal static UInt16 Instance = new UInt16();
        #endregion
        protected override ushort Operation(ushort previous, ushort next) => (ushort)(previous * next);
    }
}
