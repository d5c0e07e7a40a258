/*
 * Plugs a per-element OR for long arrays into BroadcastingLogicalBase, treating nonzero values as
 * true.
 */
using System;

using static ILNumerics.Globals;


using ILNumerics.Core;
using ILNumerics.Core.Threading;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Settings;
using ILNumerics.Core.MemoryManagement;
using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Or {
    internal class Int64 : BroadcastingLogicalBase<System.Int64, ILNumerics.Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Storage<System.Int64>> {

        internal static Int64 Instance = new Int64();
        /// <summary>
        /// Any nonzero operand makes the result true. For example, (0, long.MaxValue) gives true
        /// and (0, 0) gives false.
        /// </summary>
        protected override bool Operation(long a, long b) => a != 0 || b != 0;

    }
}
