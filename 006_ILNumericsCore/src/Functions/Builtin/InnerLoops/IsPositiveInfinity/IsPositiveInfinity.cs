using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.IsPositiveInfinity
{
    /// <summary>
    /// Single-precision complex kernel for the positive-infinity check. It only exposes a shared
    /// instance, so all behaviour comes from the logical out-of-place base class.
    /// </summary>
    class FComplex: UnaryBaseOutOfPlaceLogical<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex();
    }

    /// <summary>
    /// Double-precision complex positive-infinity kernel. It adds nothing beyond its base class
    /// except the shared instance.
    /// </summary>
    class Complex: UnaryBaseOutOfPlaceLogical<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static Complex Instance = new Complex();
    }

    /// <summary>
    /// Float positive-infinity kernel. It defines no loop of its own, and all work comes from the
    /// logical out-of-place base class.
    /// </summary>
    class Single: UnaryBaseOutOfPlaceLogical<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single();
    }

    class Double: UnaryBaseOutOfPlaceLogical<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();
    }
}
