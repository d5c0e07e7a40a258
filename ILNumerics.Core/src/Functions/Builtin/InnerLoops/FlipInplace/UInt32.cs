using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// UInt32 flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class UInt32 : UnaryInplaceAxisBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>>
    {
        #region singleton instance
        internal static UInt32 Instance = new UInt32();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((uint*)pLine, len, inc);
    }
}
