/*
 * Supplies the per-element rule for broadcasting complex addition: Operation adds two complex
 * values with their + operator, the inherited base walks the shapes, and Instance holds one shared
 * worker.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of complex arrays.
    /// </summary>
    public class Complex : BroadcastingBinaryBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        public Complex() { }
                
        public static Complex Instance = new Complex();
        protected override complex Operation(complex a, complex b) => a + b;
    }
}
