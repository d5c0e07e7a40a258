/*
 * Double first differences: each output element is the step from one input element to the next.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class Double : UnarySameTypeDiffBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        #region singleton instance
        internal static Double Instance = new Double();
        #endregion
        /// <summary>
        /// Floating subtraction, e.g. 1.5 then 4.0 gives 2.5; there is no wrapping, and huge steps
        /// overflow to infinity.
        /// </summary>
        protected override double Operation(double previous, double next) => next - previous;

        protected override long determineWorkDimLength(long v)
        {
            // Output length along the working dimension: 4 inputs give 3, and an empty line stays
            // 0.
            return Math.Max(v - 1, 0);
        }
    }
}
