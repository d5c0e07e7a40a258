/*
 * Plugs a per-element AND for sbyte arrays into BroadcastingLogicalBase, treating nonzero values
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
    internal class SByte : BroadcastingLogicalBase<System.SByte, ILNumerics.Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, Storage<System.SByte>> {

        internal static SByte Instance = new SByte();
        /// <summary>
        /// Negative values count as true, so (-128, 1) gives true and (-128, 0) gives false.
        /// </summary>
        protected override bool Operation(sbyte a, sbyte b) => a != 0 && b != 0;

    }
}
