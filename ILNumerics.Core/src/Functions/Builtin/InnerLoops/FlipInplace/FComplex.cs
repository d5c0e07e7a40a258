using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// FComplex flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class FComplex : UnaryInplaceAxisBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        #region singleton instance
        internal static FComplex Instance = new FComplex();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((fcomplex*)pLine, len, inc);
    }
}
