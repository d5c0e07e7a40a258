/*
 * Supplies the per-element rule for broadcasting double addition: Operation adds two doubles with
 * IEEE rules, so a NaN or infinity operand carries into the result, and the base handles shapes.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of double arrays.
    /// </summary>
    public class Double : BroadcastingBinaryBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        public Double() { }
                
        public static Double Instance = new Double();
        protected override double Operation(double a, double b) => a + b;
    }
}
