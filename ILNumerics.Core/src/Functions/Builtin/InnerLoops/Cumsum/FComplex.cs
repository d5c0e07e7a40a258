using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumsum
{
    /// <summary>
    /// FComplex running sum. The output has the same size and element type as the input.
    /// </summary>
    class FComplex : UnarySameTypeSameSizeBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        #region singleton instance
        internal static FComplex Instance = new FComplex();
        #endregion
        protected override fcomplex Operation(fcomplex previous, fcomplex next) => previous + next;
    }
}
