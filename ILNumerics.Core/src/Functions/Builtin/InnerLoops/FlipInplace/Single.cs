using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Single flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class Single : UnaryInplaceAxisBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        #region singleton instance
        internal static Single Instance = new Single();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((float*)pLine, len, inc);
    }
}
