/*
 * Binds BroadcastingBinaryGenericBase to float arrays with a Func<float, float, float> operation
 * type, adding no logic of its own.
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
    internal class Single : BroadcastingBinaryGenericBase<float, ILNumerics.Array<float>, InArray<float>, OutArray<float>, RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>, Func<float, float, float>> {

        /// <summary>
        /// One shared instance, created once at type initialization.
        /// </summary>
        internal static Single Instance = new Single();

    }
}
