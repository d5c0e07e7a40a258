using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Double flip that reverses along one axis inside the existing storage. The base walks the lines;
    /// this type reverses each one.
    /// </summary>
    class Double : UnaryInplaceAxisBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        #region singleton instance
        internal static Double Instance = new Double();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((double*)pLine, len, inc);
    }
}
