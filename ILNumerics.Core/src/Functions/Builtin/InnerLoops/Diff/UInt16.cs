/*
 * UInt16 first differences along one dimension, with each line one element shorter.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class UInt16 : UnarySameTypeDiffBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        #region singleton instance
        internal static UInt16 Instance = new UInt16();
        #endregion
        /// <summary>
        /// ushort operands widen to int, so 5 then 3 gives -2 and the cast stores 65534.
        /// </summary>
        protected override ushort Operation(ushort previous, ushort next) => (ushort)(next - previous);

        protected override long determineWorkDimLength(long v)
        {
            // n inputs give n - 1 outputs; Max keeps an empty line at 0.
            return Math.Max(v - 1, 0);
        }
    }
}
