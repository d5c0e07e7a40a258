using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for broadcasting addition of float arrays.
    /// </summary>
    public class Single : BroadcastingBinaryBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        public Single() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static Single Instance = new Single();
        protected override float Operation(float a, float b) => a + b;
    }
}
