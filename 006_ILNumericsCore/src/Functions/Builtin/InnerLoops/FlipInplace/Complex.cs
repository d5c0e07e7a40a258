using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipInplace
{
    /// <summary>
    /// Complex flip along one axis in place. The base class owns the algorithm, so this type only
    /// fixes the complex element and its array types.
    /// </summary>
    class Complex : UnaryInplaceAxisBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        #region singleton instance
        internal static Complex Instance = new Complex();
        #endregion
    }
}
