/*
 * Binds BroadcastingBinaryGenericBase to byte arrays with a Func<byte, byte, byte> operation type.
 * The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class Byte : BroadcastingBinaryGenericBase<System.Byte, ILNumerics.Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, ILNumerics.Core.StorageLayer.Storage<System.Byte>, Func<System.Byte, System.Byte, System.Byte>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static Byte Instance = new Byte();
    }
}
