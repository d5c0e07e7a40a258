using System;
using ILNumerics;
using ILNumerics.Toolboxes;

namespace Examples
{
    // Toolboxes: minimizes the Rosenbrock function with fmin. The toolbox checks its licence first;
    // without an installed licence it refuses.
    static class OptimizationExample
    {
        public static void Run()
        {
            try
            {
                RetArray<double> x = Optimization.fmin(Optimization.Rosenbrock, ILMath.vector(-1.2, 1.0));
                Console.WriteLine("minimum at " + x);
            }
            catch (Exception e)
            {
                Console.WriteLine("optimization refused: " + e.GetType().Name + ": " + (e.InnerException ?? e).Message);
            }
        }
    }
}
