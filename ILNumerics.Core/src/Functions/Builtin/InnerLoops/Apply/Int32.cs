/*
 * Binds BroadcastingBinaryGenericBase to int arrays with a Func<int, int, int> operation type. The
 * class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class Int32 : BroadcastingBinaryGenericBase<System.Int32, ILNumerics.Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, ILNumerics.Core.StorageLayer.Storage<System.Int32>, Func<System.Int32, System.Int32, System.Int32>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static Int32 Instance = new Int32();
    }
}
