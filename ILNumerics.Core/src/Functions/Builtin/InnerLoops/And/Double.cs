/*
 * Plugs a per-element AND for double arrays into BroadcastingLogicalBase, treating nonzero values
 * as true.
 */
using System;

using static ILNumerics.Globals;


using ILNumerics.Core;
using ILNumerics.Core.Threading;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Settings;
using ILNumerics.Core.MemoryManagement;
using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.And {
    internal class Double : BroadcastingLogicalBase<System.Double, ILNumerics.Array<System.Double>, InArray<System.Double>, OutArray<System.Double>, RetArray<System.Double>, Storage<System.Double>> {

        internal static Double Instance = new Double();
        /// <summary>
        /// NaN != 0 holds, so NaN counts as true. -0.0 equals 0 and counts as false. For example,
        /// (NaN, 2.5) gives true and (-0.0, 2.5) gives false.
        /// </summary>
        protected override bool Operation(double a, double b) => a != 0 && b != 0;

    }
}
