/*
 * Binds BroadcastingBinaryGenericBase to long arrays with a Func<long, long, long> operation type.
 * The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class Int64 : BroadcastingBinaryGenericBase<System.Int64, ILNumerics.Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, ILNumerics.Core.StorageLayer.Storage<System.Int64>, Func<System.Int64, System.Int64, System.Int64>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static Int64 Instance = new Int64();
    }
}
