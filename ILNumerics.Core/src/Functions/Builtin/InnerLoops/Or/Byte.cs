/*
 * Plugs a per-element OR for byte arrays into BroadcastingLogicalBase, treating each nonzero byte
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
    internal class Byte : BroadcastingLogicalBase<System.Byte, ILNumerics.Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, Storage<System.Byte>> {

        internal static Byte Instance = new Byte();
        /// <summary>
        /// Short-circuits: once a is nonzero, b is not tested. So (3, 0) gives true and only (0, 0)
        /// gives false.
        /// </summary>
        protected override bool Operation(byte a, byte b) => a != 0 || b != 0;

    }
}
