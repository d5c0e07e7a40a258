/*
 * Binds BroadcastingBinaryGenericBase to double arrays with a Func<double, double, double>
 * operation type. All work comes from the base.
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
    internal class Double : BroadcastingBinaryGenericBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, Func<double, double, double>> {

        /// <summary>
        /// One shared instance, created at type initialization.
        /// </summary>
        internal static Double Instance = new Double();

    }
}
