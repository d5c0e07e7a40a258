/*
 * Binds BroadcastingBinaryGenericBase to complex elements with a Func<complex, complex, complex>
 * operation type, adding no logic of its own.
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
    internal class Complex : BroadcastingBinaryGenericBase<complex, ILNumerics.Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>, Func<complex, complex, complex>> {

        /// <summary>
        /// One shared instance, created once when the type initializes.
        /// </summary>
        internal static Complex Instance = new Complex();

    }
}
