/*
 * Binds BroadcastingBinaryMultiGenericBase_S_CS to three element types. Its operation type
 * Func<Tin1, Tin2, long, Tout> adds a long third argument to the two elements.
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
    internal class Generic_S_CS<Tin1, Tin2, Tout> : BroadcastingBinaryMultiGenericBase_S_CS<Tin1, Array<Tin1>, InArray<Tin1>, OutArray<Tin1>, RetArray<Tin1>, Storage<Tin1>, Tin2, Array<Tin2>, InArray<Tin2>, OutArray<Tin2>, RetArray<Tin2>, Storage<Tin2>, Tout, Array<Tout>, InArray<Tout>, OutArray<Tout>, RetArray<Tout>, Storage<Tout>, Func<Tin1, Tin2, long, Tout>> {
        /// <summary>
        /// The field is static in a generic class, so every closed (Tin1, Tin2, Tout) combination
        /// gets its own instance, created on first use.
        /// </summary>
        internal static Generic_S_CS<Tin1, Tin2, Tout> Instance = new Generic_S_CS<Tin1, Tin2, Tout>(); 
    }

}
