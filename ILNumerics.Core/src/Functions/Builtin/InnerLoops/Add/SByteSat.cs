using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Add
{
    /// <summary>
    /// Public worker for the saturating variant of sbyte addition.
    /// </summary>
    public class SByteSat : BroadcastingBinaryBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        public SByteSat() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        public static SByteSat Instance = new SByteSat();
        protected override sbyte Operation(sbyte a, sbyte b) => sbyte.CreateSaturating((System.Int128)a + b);
    }
}
