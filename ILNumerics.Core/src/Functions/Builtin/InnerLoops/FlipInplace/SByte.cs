using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// SByte flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class SByte : UnaryInplaceAxisBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        #region singleton instance
        internal static SByte Instance = new SByte();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((sbyte*)pLine, len, inc);
    }
}
