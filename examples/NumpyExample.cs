using System;
using ILNumerics;

namespace Examples
{
    // 009 numpy: sums a matrix along its first axis with numpy.sum and sorts a vector in place with the
    // extension method sort. Both check the licence first; without an installed licence they refuse.
    static class NumpyExample
    {
        public static void Run()
        {
            Array<double> A = ILMath.vector(1.0, 4, 5, 2, 3, 6).Reshape(2, 3);
            try
            {
                Console.WriteLine("sum along axis 0: " + numpy.sum(A, ILMath.vector(0)));
            }
            catch (Exception e)
            {
                Console.WriteLine("numpy refused: " + e.GetType().Name + ": " + (e.InnerException ?? e).Message);
            }
            try
            {
                A.sort(descending: true);
                Console.WriteLine("sorted: " + A);
            }
            catch (Exception e)
            {
                Console.WriteLine("sort refused: " + e.GetType().Name + ": " + (e.InnerException ?? e).Message);
            }
        }
    }
}
