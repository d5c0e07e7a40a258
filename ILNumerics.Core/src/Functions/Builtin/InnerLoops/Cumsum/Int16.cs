using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumsum
{
    /// <summary>
    /// Int16 running sum. The output has the same size and type as the input.
    /// </summary>
    class Int16 : UnarySameTypeSameSizeBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        #region singleton instance
        internal static Int16 Instance = new Int16();
        #endregion
        protected override short Operation(short previous, short next) => (short)(previous + next);
    }
}
