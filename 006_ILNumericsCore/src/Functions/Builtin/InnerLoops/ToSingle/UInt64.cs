using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    /// <summary>
    /// Conversion kernel from ulong to float. Only the shared instance is declared here, and no
    /// strided loop is overridden.
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static UInt64 Instance = new UInt64();
    }
}
