/*
 * Plugs a per-element AND for uint arrays into BroadcastingLogicalBase, treating nonzero values as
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

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.And {
    internal class UInt32 : BroadcastingLogicalBase<System.UInt32, ILNumerics.Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Storage<System.UInt32>> {

        internal static UInt32 Instance = new UInt32();
        /// <summary>
        /// Only zero is false, so (uint.MaxValue, 2) gives true and (7, 0) gives false.
        /// </summary>
        protected override bool Operation(uint a, uint b) => a != 0 && b != 0;

    }
}
