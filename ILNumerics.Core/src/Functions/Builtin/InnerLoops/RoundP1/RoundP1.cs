using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.StorageLayer;
using static System.Math;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.RoundP1
{
    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class Double :
        UnaryBaseOOPlaceParameter1<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, int>
    {
        // the loop is the base class's
        internal static Double Instance = new Double();
        protected override double Operation(double a, int parameter) => System.Math.Round(a, parameter);
    }

    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class FComplex :
        UnaryBaseOOPlaceParameter1<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, int>
    {
        // the loop is the base class's
        internal static FComplex Instance = new FComplex();
        protected override fcomplex Operation(fcomplex a, int parameter) => new fcomplex((float)System.Math.Round(a.real, parameter), (float)System.Math.Round(a.imag, parameter));
    }

    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class Complex :
        UnaryBaseOOPlaceParameter1<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, int>
    {
        // the loop is the base class's
        internal static Complex Instance = new Complex();
        protected override complex Operation(complex a, int parameter) => new complex(System.Math.Round(a.real, parameter), System.Math.Round(a.imag, parameter));
    }

    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class Single :
        UnaryBaseOOPlaceParameter1<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, int>
    {
        // the loop is the base class's
        internal static Single Instance = new Single();
        protected override float Operation(float a, int parameter) => (float)System.Math.Round(a, parameter);
    }
}
