/*
 * Complex first differences along the working dimension, with the result length one shorter than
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
    class Complex : UnarySameTypeDiffBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        #region singleton instance
        internal static Complex Instance = new Complex();
        #endregion
        /// <summary>
        /// Subtracts real and imaginary parts separately: (1+2i) then (4-1i) gives 3-3i.
        /// </summary>
        protected override complex Operation(complex previous, complex next) => new complex(next.real - previous.real, next.imag - previous.imag);

        protected override long determineWorkDimLength(long v)
        {
            // Length 1 or 0 gives no differences; Max clamps 0 - 1 to 0.
            return Math.Max(v - 1, 0);
        }
    }
}
