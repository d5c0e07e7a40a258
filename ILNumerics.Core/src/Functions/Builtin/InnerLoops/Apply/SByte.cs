/*
 * Binds BroadcastingBinaryGenericBase to sbyte arrays with a Func<sbyte, sbyte, sbyte> operation
 * type. The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class SByte : BroadcastingBinaryGenericBase<System.SByte, ILNumerics.Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, ILNumerics.Core.StorageLayer.Storage<System.SByte>, Func<System.SByte, System.SByte, System.SByte>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static SByte Instance = new SByte();
    }
}
