/*
 * Adds sbyte elements for the broadcasting base: the operands are widened to int, summed, and cast
 * back, so in an unchecked context 127 + 1 wraps to -128.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of sbyte arrays.
    /// </summary>
    public class SByte : BroadcastingBinaryBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        public SByte() { }
                
        public static SByte Instance = new SByte();
        protected override sbyte Operation(sbyte a, sbyte b) => (sbyte)(a + b);
    }
}
