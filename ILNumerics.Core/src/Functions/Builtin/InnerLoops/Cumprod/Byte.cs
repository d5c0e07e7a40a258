using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumprod
{
    /// <summary>
    /// Byte running product. The output has the same size and type as the input.
    /// </summary>
    class Byte : UnarySameTypeSameSizeBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        #region singleton instance
        internal static Byte Instance = new Byte();
        #endregion
        protected override byte Operation(byte previous, byte next) => (byte)(previous * next);
    }
}
