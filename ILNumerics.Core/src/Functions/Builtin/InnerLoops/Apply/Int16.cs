/*
 * Binds BroadcastingBinaryGenericBase to short arrays with a Func<short, short, short> operation
 * type. The class adds no code, so all behaviour comes from the base.
 */
using System;using System.Collections.Generic;using System.Threading;using System.Threading.Tasks;using static ILNumerics.Globals;using ILNumerics.Core;using ILNumerics.Core.Threading;using ILNumerics.Core.StorageLayer;using ILNumerics.Core.Settings;using ILNumerics.Core.MemoryManagement;using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Apply {
    internal class Int16 : BroadcastingBinaryGenericBase<System.Int16, ILNumerics.Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, ILNumerics.Core.StorageLayer.Storage<System.Int16>, Func<System.Int16, System.Int16, System.Int16>> {

        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static Int16 Instance = new Int16();
    }
}
