/*
 * Plugs a per-element OR for int arrays into BroadcastingLogicalBase, treating nonzero values as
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
    internal class Int32 : BroadcastingLogicalBase<System.Int32, ILNumerics.Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, Storage<System.Int32>> {

        internal static Int32 Instance = new Int32();
        /// <summary>
        /// Only zero is false, so (0, -5) gives true. When a is nonzero, b is not tested.
        /// </summary>
        protected override bool Operation(int a, int b) => a != 0 || b != 0;

    }
}
