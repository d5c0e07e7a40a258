using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {

    /// <summary>
    /// Unary function implementation. Element-wise signum (sign) of <see cref="Array{T}"/> elements.
    /// </summary>
    /// <remarks>
    /// This is the unsigned 64 bit integer (ulong) <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class UInt64 :
        UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>,
                            int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {

        /// <summary>
        /// This class declares no Strided64 override of its own, so it relies on whatever the base
        /// class provides for ulong input with int output.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
    }
}
