using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cumsum
{
    /// <summary>
    /// Complex running sum. The output has the same size and element type as the input.
    /// </summary>
    class Complex : UnarySameTypeSameSizeBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        #region singleton instance
        internal static Complex Instance = new Complex();
        #endregion
        protected override complex Operation(complex previous, complex next) => previous + next;
    }
}
