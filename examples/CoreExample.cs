using System;
using ILNumerics;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace Examples
{
    // Core and Computing: arrays, element-wise operators and reductions through the kernels,
    // indexing, and a linear system solved by ILMath.
    static class CoreExample
    {
        public static void Run()
        {
            Array<double> A = counter<double>(1.0, 1.0, vector(3L, 3L).T) + 10.0 * eye(3, 3);
            Console.WriteLine("A = " + A);
            Console.WriteLine("column sums: " + sum(A));
            Array<long> I = empty<long>();
            Console.WriteLine("largest per column: " + max(A, I) + "at rows " + I);
            Console.WriteLine("last column: " + A[full, end]);
            Array<double> b = vector(1.0, 2.0, 3.0);
            Console.WriteLine("solution of A x = b: " + linsolve(A, b));
        }
    }
}
