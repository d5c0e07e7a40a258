/*
 * UInt64 first differences along the working dimension, one element fewer per line.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class UInt64 : UnarySameTypeDiffBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        #region singleton instance
        internal static UInt64 Instance = new UInt64();
        #endregion
        /// <summary>
        /// ulong subtraction wraps below zero when unchecked: 1 then 0 gives 18446744073709551615.
        /// </summary>
        protected override ulong Operation(ulong previous, ulong next) => next - previous;

        protected override long determineWorkDimLength(long v)
        {
            // 2 inputs give 1 output, 1 input gives 0, and Max stops an empty line from going to
            // -1.
            return Math.Max(v - 1, 0);
        }
    }
}
