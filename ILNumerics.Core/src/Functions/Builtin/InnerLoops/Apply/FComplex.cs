/*
 * Binds BroadcastingBinaryGenericBase to fcomplex elements with a Func<fcomplex, fcomplex,
 * fcomplex> operation type, adding no logic of its own.
 */
using System;

using static ILNumerics.Globals;

using ILNumerics.Core;
using ILNumerics.Core.Threading;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Settings;
using ILNumerics.Core.MemoryManagement;
using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class FComplex : BroadcastingBinaryGenericBase<fcomplex, ILNumerics.Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>, Func<fcomplex, fcomplex, fcomplex>> {

        /// <summary>
        /// One shared instance, created once when the type initializes.
        /// </summary>
        internal static FComplex Instance = new FComplex();

    }
}
