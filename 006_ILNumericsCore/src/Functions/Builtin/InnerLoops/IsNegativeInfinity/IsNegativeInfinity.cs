using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.IsNegativeInfinity
{
    /// <summary>
    /// Single-precision complex negative-infinity kernel. It adds no loop of its own; only the
    /// shared instance is declared here.
    /// </summary>
    class FComplex: UnaryBaseOutOfPlaceLogical<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex(); // singleton
    }

    /// <summary>
    /// Double-precision complex negative-infinity kernel. All behaviour comes from the logical
    /// out-of-place base class.
    /// </summary>
    class Complex: UnaryBaseOutOfPlaceLogical<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static Complex Instance = new Complex(); 
    }

    /// <summary>
    /// Float negative-infinity kernel. It declares nothing beyond the shared instance, so the base
    /// class supplies the logic.
    /// </summary>
    class Single: UnaryBaseOutOfPlaceLogical<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single(); // singleton
    }

    class Double: UnaryBaseOutOfPlaceLogical<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();
    }
}
