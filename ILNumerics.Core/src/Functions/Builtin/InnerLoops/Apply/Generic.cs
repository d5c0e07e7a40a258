/*
 * Binds BroadcastingBinaryGenericBase to any reference element type T, with a Func<T, T, T>
 * operation type.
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
    internal class Generic<T> : BroadcastingBinaryGenericBase<T, ILNumerics.Array<T>, InArray<T>, OutArray<T>, RetArray<T>, ILNumerics.Core.StorageLayer.Storage<T>, Func<T, T, T>> where T : class {

        /// <summary>
        /// This field is static in a generic class, so each closed T gets its own instance. For
        /// example, Generic&lt;string&gt; and Generic&lt;object&gt; hold distinct objects.
        /// </summary>
        internal static Generic<T> Instance = new Generic<T>();

    }
}
