using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.IsFinite
{
    /// <summary>
    /// Double finiteness-check kernel. The base class runs the loop; this type gives the test.
    /// </summary>
    class Double: UnaryBaseOutOfPlaceLogical<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();
        protected override bool Operation(double a) => double.IsFinite(a);
    }

    /// <summary>
    /// Single-precision complex finiteness kernel. The base class runs the loop; this type gives the
    /// test.
    /// </summary>
    class FComplex: UnaryBaseOutOfPlaceLogical<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex();
        protected override bool Operation(fcomplex a) => float.IsFinite(a.real) && float.IsFinite(a.imag);
    }

    /// <summary>
    /// Double-precision complex finiteness kernel. The base class runs the loop; this type gives the
    /// test.
    /// </summary>
    class Complex: UnaryBaseOutOfPlaceLogical<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static Complex Instance = new Complex();
        protected override bool Operation(complex a) => double.IsFinite(a.real) && double.IsFinite(a.imag);
    }

    class Single: UnaryBaseOutOfPlaceLogical<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single();
        protected override bool Operation(float a) => float.IsFinite(a);
    }
   
}
