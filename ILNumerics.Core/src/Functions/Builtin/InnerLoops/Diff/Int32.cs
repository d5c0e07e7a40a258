/*
 * Int32 first differences: per line, the element rule and the reduced length.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class Int32 : UnarySameTypeDiffBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        #region singleton instance
        internal static Int32 Instance = new Int32();
        #endregion
        /// <summary>
        /// next - previous in int arithmetic; beyond the int range the result wraps unless overflow
        /// checking is enabled.
        /// </summary>
        protected override int Operation(int previous, int next) => next - previous;

        protected override long determineWorkDimLength(long v)
        {
            // A line of 1 element gives 0 outputs, and so does an empty one by way of Max.
            return Math.Max(v - 1, 0);
        }
    }
}
