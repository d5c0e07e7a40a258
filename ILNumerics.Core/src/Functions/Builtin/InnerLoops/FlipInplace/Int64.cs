using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Int64 flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class Int64 : UnaryInplaceAxisBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        #region singleton instance
        internal static Int64 Instance = new Int64();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((long*)pLine, len, inc);
    }
}
