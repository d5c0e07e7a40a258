using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.IsNegativeInfinity
{
    /// <summary>
    /// Single-precision complex negative-infinity kernel. The base class runs the loop; this type gives
    /// the test.
    /// </summary>
    class FComplex: UnaryBaseOutOfPlaceLogical<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex(); // singleton
        protected override bool Operation(fcomplex a) => float.IsNegativeInfinity(a.real) || float.IsNegativeInfinity(a.imag);
    }

    /// <summary>
    /// Double-precision complex negative-infinity kernel. The base class runs the loop; this type gives
    /// the test.
    /// </summary>
    class Complex: UnaryBaseOutOfPlaceLogical<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static Complex Instance = new Complex(); 
        protected override bool Operation(complex a) => double.IsNegativeInfinity(a.real) || double.IsNegativeInfinity(a.imag);
    }

    /// <summary>
    /// Float negative-infinity kernel. The base class runs the loop; this type gives the test.
    /// </summary>
    class Single: UnaryBaseOutOfPlaceLogical<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single(); // singleton
        protected override bool Operation(float a) => float.IsNegativeInfinity(a);
    }

    class Double: UnaryBaseOutOfPlaceLogical<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();
        protected override bool Operation(double a) => double.IsNegativeInfinity(a);
    }
}
