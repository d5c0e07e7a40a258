/*
 * Single-precision first differences along the working dimension.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class Single : UnarySameTypeDiffBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        #region singleton instance
        internal static Single Instance = new Single();
        #endregion
        /// <summary>
        /// Float subtraction with no wrapping: 0.5 then 2.0 gives 1.5, while NaN in either operand
        /// yields NaN.
        /// </summary>
        protected override float Operation(float previous, float next) => next - previous;

        protected override long determineWorkDimLength(long v)
        {
            // Output length is one less than the input length, clamped to 0 for an empty line.
            return Math.Max(v - 1, 0);
        }
    }
}
