/*
 * Connects the in-place flip for bool arrays to the shared Reverse helper; each line arrives as a
 * raw pointer with its length and increment.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    class Boolean : UnaryInplaceAxisBase<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>
    {
        #region singleton instance
        internal static Boolean Instance = new Boolean();
        #endregion
        /// <summary>
        /// Only the pointer type changes here; len and inc go to Reverse as given.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((bool*)pLine, len, inc);
    }
}
