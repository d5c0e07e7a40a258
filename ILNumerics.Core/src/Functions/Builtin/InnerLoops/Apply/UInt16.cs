/*
 * Binds BroadcastingBinaryGenericBase to ushort arrays with a Func<ushort, ushort, ushort>
 * operation type. The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class UInt16 : BroadcastingBinaryGenericBase<System.UInt16, ILNumerics.Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, ILNumerics.Core.StorageLayer.Storage<System.UInt16>, Func<System.UInt16, System.UInt16, System.UInt16>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static UInt16 Instance = new UInt16();
    }
}
