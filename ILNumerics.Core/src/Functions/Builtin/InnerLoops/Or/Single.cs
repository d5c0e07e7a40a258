/*
 * Plugs a per-element OR for float arrays into BroadcastingLogicalBase, treating nonzero values as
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
    internal class Single : BroadcastingLogicalBase<System.Single, ILNumerics.Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Storage<System.Single>> {

        internal static Single Instance = new Single();
        /// <summary>
        /// NaN != 0 holds, so NaN counts as true. -0f equals 0 and counts as false. For example,
        /// (-0f, 0f) gives false and (NaN, 0f) gives true.
        /// </summary>
        protected override bool Operation(float a, float b) => a != 0 || b != 0;

    }
}
