using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// UInt64 flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class UInt64 : UnaryInplaceAxisBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        #region singleton instance
        internal static UInt64 Instance = new UInt64();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((ulong*)pLine, len, inc);
    }
}
