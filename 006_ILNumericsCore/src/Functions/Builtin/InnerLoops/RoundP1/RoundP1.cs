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
        // all methods by base class
        internal static Double Instance = new Double();
    }

    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class FComplex :
        UnaryBaseOOPlaceParameter1<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, int>
    {
        // all methods by base class
        internal static FComplex Instance = new FComplex();
    }

    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class Complex :
        UnaryBaseOOPlaceParameter1<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, int>
    {
        // all methods by base class
        internal static Complex Instance = new Complex();
    }

    /// <summary>
    /// Implements method (Round) to round to a given number of decimal digits.
    /// </summary>
    internal class Single :
        UnaryBaseOOPlaceParameter1<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, int>
    {
        // all methods by base class
        internal static Single Instance = new Single();
    }
}
