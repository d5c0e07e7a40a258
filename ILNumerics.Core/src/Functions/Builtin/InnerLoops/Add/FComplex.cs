/*
 * Supplies the per-element rule for broadcasting fcomplex addition: Operation adds two fcomplex
 * values with their + operator, while the inherited broadcasting base pairs elements and Instance
 * offers one shared worker.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of fcomplex arrays.
    /// </summary>
    public class FComplex : BroadcastingBinaryBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        public FComplex() { }
                
        public static FComplex Instance = new FComplex();
        protected override fcomplex Operation(fcomplex a, fcomplex b) => a + b;
    }
}
