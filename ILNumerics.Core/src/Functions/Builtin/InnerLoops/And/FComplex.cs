/*
 * Plugs a per-element AND for fcomplex arrays into BroadcastingLogicalBase. An element counts as
 * true when it differs from the default fcomplex value.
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
    internal class FComplex : BroadcastingLogicalBase<ILNumerics.fcomplex, ILNumerics.Array<ILNumerics.fcomplex>, InArray<ILNumerics.fcomplex>, OutArray<ILNumerics.fcomplex>, RetArray<ILNumerics.fcomplex>, Storage<ILNumerics.fcomplex>> {

        internal static FComplex Instance = new FComplex();
        /// <summary>
        /// Relies on the fcomplex type's != operator. b is compared only when a already differs
        /// from default(fcomplex).
        /// </summary>
        protected override bool Operation(fcomplex a, fcomplex b) => a != default(fcomplex) && b != default(fcomplex);

    }
}
