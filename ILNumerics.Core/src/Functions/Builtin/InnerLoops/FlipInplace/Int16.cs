using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Int16 flip along one axis in place. The base walks the lines; this type reverses each one.
    /// </summary>
    class Int16 : UnaryInplaceAxisBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        #region singleton instance
        internal static Int16 Instance = new Int16();
        #endregion
        public override unsafe void Strided64(byte* pLine, long len, long inc) => Reverse((short*)pLine, len, inc);
    }
}
