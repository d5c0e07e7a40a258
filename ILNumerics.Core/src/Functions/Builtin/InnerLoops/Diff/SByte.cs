/*
 * SByte first differences, with one fewer element per line than the input.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class SByte : UnarySameTypeDiffBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        #region singleton instance
        internal static SByte Instance = new SByte();
        #endregion
        /// <summary>
        /// Widened to int, then cast back: -100 then 100 gives 200, stored as -56.
        /// </summary>
        protected override sbyte Operation(sbyte previous, sbyte next) => (sbyte)(next - previous);

        protected override long determineWorkDimLength(long v)
        {
            // Per-line output length is n - 1 and never below 0; for example, 5 inputs give 4.
            return Math.Max(v - 1, 0);
        }
    }
}
