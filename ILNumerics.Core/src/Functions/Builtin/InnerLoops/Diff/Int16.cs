/*
 * Int16 first differences along the working dimension, with each line shortened by one.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Diff
{
    class Int16 : UnarySameTypeDiffBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        #region singleton instance
        internal static Int16 Instance = new Int16();
        #endregion
        /// <summary>
        /// Operands widen to int before subtracting, so the cast truncates: -30000 then 30000 gives
        /// 60000, stored as -5536.
        /// </summary>
        protected override short Operation(short previous, short next) => (short)(next - previous);

        protected override long determineWorkDimLength(long v)
        {
            // 3 inputs give 2 outputs; Max holds an empty line at 0.
            return Math.Max(v - 1, 0);
        }
    }
}
