using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of int addition.
    /// </summary>
    public class Int32Sat : BroadcastingBinaryBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        public Int32Sat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static Int32Sat Instance = new Int32Sat();
        protected override int Operation(int a, int b) => int.CreateSaturating((System.Int128)a + b);
    }
}
