using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Complex flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class Complex : UnaryInplaceAxisBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        #region singleton instance
        internal static Complex Instance = new Complex();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((complex*)pLine, len, inc);
    }
}
