using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// FComplex flip along one axis in place. The base class owns the algorithm, so this type only
    /// fixes the fcomplex element and its array types.
    /// </summary>
    class FComplex : UnaryInplaceAxisBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        #region singleton instance
        internal static FComplex Instance = new FComplex();
        #endregion
    }
}
