using System;

using static ILNumerics.Globals;


using ILNumerics.Core;
using ILNumerics.Core.Threading;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Settings;
using ILNumerics.Core.MemoryManagement;
using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.And {
    /// <summary>
    /// Logical AND worker for ulong arrays. The logical base class supplies the broadcasting.
    /// </summary>
    internal class UInt64 : BroadcastingLogicalBase<System.UInt64, ILNumerics.Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Storage<System.UInt64>> {

        /// <summary>
        /// Shared singleton, so it must hold no per-call state.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
        protected override bool Operation(ulong a, ulong b) => a != 0 && b != 0;

    }
}
