using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// UInt16 flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class UInt16 : UnaryInplaceAxisBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        #region singleton instance
        internal static UInt16 Instance = new UInt16();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((ushort*)pLine, len, inc);
    }
}
