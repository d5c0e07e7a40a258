/*
 * Adds ushort elements with saturation: the sum is formed as Int128, which two ushorts cannot
 * overflow, and CreateSaturating clamps it to 0..65535, so 65535 + 1 stays 65535.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of ushort addition.
    /// </summary>
    public class UInt16Sat : BroadcastingBinaryBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>>
    {
        public UInt16Sat() { }
                
        public static UInt16Sat Instance = new UInt16Sat();
        protected override ushort Operation(ushort a, ushort b) => ushort.CreateSaturating((System.Int128)a + b);
    }
}
