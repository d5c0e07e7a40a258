/*
 * Plugs a per-element OR for complex arrays into BroadcastingLogicalBase. An element counts as
 * true when it differs from the default complex value.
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
    internal class Complex : BroadcastingLogicalBase<ILNumerics.complex, ILNumerics.Array<ILNumerics.complex>, InArray<ILNumerics.complex>, OutArray<ILNumerics.complex>, RetArray<ILNumerics.complex>, Storage<ILNumerics.complex>> {

        internal static Complex Instance = new Complex();
        /// <summary>
        /// Relies on the complex type's != operator. b is compared only when a equals
        /// default(complex).
        /// </summary>
        protected override bool Operation(complex a, complex b) => a != default(complex) || b != default(complex);

    }
}
