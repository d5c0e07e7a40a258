/*
 * Binds BroadcastingBinaryGenericBase to uint arrays with a Func<uint, uint, uint> operation type.
 * The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class UInt32 : BroadcastingBinaryGenericBase<System.UInt32, ILNumerics.Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, ILNumerics.Core.StorageLayer.Storage<System.UInt32>, Func<System.UInt32, System.UInt32, System.UInt32>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static UInt32 Instance = new UInt32();
    }
}
