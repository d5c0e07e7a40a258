/*
 * Binds BroadcastingBinaryMultiGenericBase_C_SC to three element types. Its operation type
 * Func<Tin1, Tin2, long, Tout> passes a long as a third argument alongside the two elements.
 */
using System;

using static ILNumerics.Globals;

using ILNumerics.Core;
using ILNumerics.Core.Threading;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Settings;
using ILNumerics.Core.MemoryManagement;
using ILNumerics.Core.Exceptions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ApplyIndexed {
    internal class Generic_C_SC<Tin1, Tin2, Tout> : BroadcastingBinaryMultiGenericBase_C_SC<Tin1, Array<Tin1>, InArray<Tin1>, OutArray<Tin1>, RetArray<Tin1>, Storage<Tin1>, Tin2, Array<Tin2>, InArray<Tin2>, OutArray<Tin2>, RetArray<Tin2>, Storage<Tin2>, Tout, Array<Tout>, InArray<Tout>, OutArray<Tout>, RetArray<Tout>, Storage<Tout>, Func<Tin1, Tin2, long, Tout>> {
        /// <summary>
        /// One static instance exists per closed (Tin1, Tin2, Tout). For example, &lt;int, int,
        /// bool&gt; and &lt;int, int, int&gt; are separate objects.
        /// </summary>
        internal static Generic_C_SC<Tin1, Tin2, Tout> Instance = new Generic_C_SC<Tin1, Tin2, Tout>(); 
    }
}
