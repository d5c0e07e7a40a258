/*
 * Supplies the per-element bool AND rule to BroadcastingLogicalBase for logical arrays; the class
 * holds no other code.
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
    internal class Bool : BroadcastingLogicalBase<System.Boolean, ILNumerics.Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal static Bool Instance = new Bool();
        /// <summary>
        /// Plain bool AND. When a is false, b is never evaluated, so (false, true) yields false.
        /// </summary>
        protected override bool Operation(bool a, bool b) => a && b;

    }
}
