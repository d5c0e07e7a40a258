/*
 * Plugs a per-element OR for ushort arrays into BroadcastingLogicalBase, treating nonzero values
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

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Or {
    internal class UInt16 : BroadcastingLogicalBase<System.UInt16, ILNumerics.Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, Storage<System.UInt16>> {

        internal static UInt16 Instance = new UInt16();
        /// <summary>
        /// Only zero is false, so (0, 65535) gives true. When a is nonzero, b is not tested.
        /// </summary>
        protected override bool Operation(ushort a, ushort b) => a != 0 || b != 0;

    }
}
