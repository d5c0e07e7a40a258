using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.IsFinite
{
    /// <summary>
    /// Double finiteness-check kernel. It defines no loop of its own, and all work comes from the
    /// logical out-of-place base class.
    /// </summary>
    class Double: UnaryBaseOutOfPlaceLogical<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();
    }

    /// <summary>
    /// Single-precision complex finiteness kernel. Only the shared instance is declared; the logic
    /// comes from the base class.
    /// </summary>
    class FComplex: UnaryBaseOutOfPlaceLogical<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex();
    }

    /// <summary>
    /// Double-precision complex finiteness kernel. It adds nothing beyond the shared instance, so
    /// the base class supplies the logic.
    /// </summary>
    class Complex: UnaryBaseOutOfPlaceLogical<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static Complex Instance = new Complex();
    }

    class Single: UnaryBaseOutOfPlaceLogical<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single();
    }
   
}
