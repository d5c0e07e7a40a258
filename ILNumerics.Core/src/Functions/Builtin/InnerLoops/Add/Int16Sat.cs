using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of short addition.
    /// </summary>
    public class Int16Sat : BroadcastingBinaryBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>>
    {
        public Int16Sat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static Int16Sat Instance = new Int16Sat();
        protected override short Operation(short a, short b) => short.CreateSaturating((System.Int128)a + b);
    }
}
