/*
 * Binds BroadcastingBinaryGenericBase to ulong arrays with a Func<ulong, ulong, ulong> operation
 * type. The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class UInt64 : BroadcastingBinaryGenericBase<System.UInt64, ILNumerics.Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, ILNumerics.Core.StorageLayer.Storage<System.UInt64>, Func<System.UInt64, System.UInt64, System.UInt64>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
    }
}
