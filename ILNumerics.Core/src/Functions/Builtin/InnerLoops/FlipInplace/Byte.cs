using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Byte flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class Byte : UnaryInplaceAxisBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>>
    {
        #region singleton instance
        internal static Byte Instance = new Byte();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((byte*)pLine, len, inc);
    }
}
