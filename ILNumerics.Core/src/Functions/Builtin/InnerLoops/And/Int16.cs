/*
 * Plugs a per-element AND for short arrays into BroadcastingLogicalBase, treating nonzero values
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
    internal class Int16 : BroadcastingLogicalBase<System.Int16, ILNumerics.Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, Storage<System.Int16>> {

        internal static Int16 Instance = new Int16();
        /// <summary>
        /// Negative values are nonzero too, so (-1, 7) gives true and (-1, 0) gives false.
        /// </summary>
        protected override bool Operation(short a, short b) => a != 0 && b != 0;

    }
}
