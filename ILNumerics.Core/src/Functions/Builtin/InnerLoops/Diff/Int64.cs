/*
 * Int64 first differences along one dimension, with n - 1 results for n inputs.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class Int64 : UnarySameTypeDiffBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        #region singleton instance
        internal static Int64 Instance = new Int64();
        #endregion
        /// <summary>
        /// Subtraction stays in long, e.g. 10 then 7 gives -3.
        /// </summary>
        protected override long Operation(long previous, long next) => next - previous;

        protected override long determineWorkDimLength(long v)
        {
            // Max turns the -1 of an empty line into 0, so the length never goes negative.
            return Math.Max(v - 1, 0);
        }
    }
}
