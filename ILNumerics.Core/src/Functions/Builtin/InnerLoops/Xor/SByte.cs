using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Xor
{
    /// <summary>
    /// Shared worker for XOR on sbyte arrays; the base broadcasts.
    /// </summary>
    internal class SByte : BroadcastingLogicalBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>>
    {
        public SByte() { }
                
        /// <summary>
        /// Single shared instance; this class keeps no state of its own.
        /// </summary>
        internal static SByte Instance = new SByte();
        protected override bool Operation(sbyte a, sbyte b) => (a != 0) != (b != 0);
    }
}
