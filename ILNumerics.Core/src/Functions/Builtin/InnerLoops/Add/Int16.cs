/*
 * Adds short elements for the broadcasting base: the operands are widened to int, summed, and cast
 * back, so in an unchecked context 32767 + 1 wraps to -32768.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of short arrays.
    /// </summary>
    public class Int16 : BroadcastingBinaryBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        public Int16() { }
                
        public static Int16 Instance = new Int16();
        protected override short Operation(short a, short b) => (short)(a + b);
    }
}
