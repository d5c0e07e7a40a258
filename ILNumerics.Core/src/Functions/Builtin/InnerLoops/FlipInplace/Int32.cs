using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Int32 flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class Int32 : UnaryInplaceAxisBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        #region singleton instance
        internal static Int32 Instance = new Int32();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((int*)pLine, len, inc);
    }
}
