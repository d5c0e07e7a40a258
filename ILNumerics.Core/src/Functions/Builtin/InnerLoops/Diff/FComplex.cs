/*
 * Single-precision complex first differences along one dimension, one element fewer per line than
 * the input.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class FComplex : UnarySameTypeDiffBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        #region singleton instance
        internal static FComplex Instance = new FComplex();
        #endregion
        /// <summary>
        /// Component-wise next minus previous: (2+0i) then (2+5i) gives 0+5i.
        /// </summary>
        protected override fcomplex Operation(fcomplex previous, fcomplex next) => new fcomplex(next.real - previous.real, next.imag - previous.imag);

        protected override long determineWorkDimLength(long v)
        {
            // n - 1 outputs per line, clamped so lines of length 0 give 0 rather than -1.
            return Math.Max(v - 1, 0);
        }
    }
}
