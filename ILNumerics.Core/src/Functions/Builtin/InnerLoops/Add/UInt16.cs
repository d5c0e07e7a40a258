/*
 * Adds ushort elements for the broadcasting base: the operands are widened to int, summed, and
 * cast back to 16 bits, so in an unchecked context 65535 + 1 wraps to 0.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of ushort arrays.
    /// </summary>
    public class UInt16 : BroadcastingBinaryBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        public UInt16() { }
                
        public static UInt16 Instance = new UInt16();
        protected override ushort Operation(ushort a, ushort b) => (ushort)(a + b);
    }
}
