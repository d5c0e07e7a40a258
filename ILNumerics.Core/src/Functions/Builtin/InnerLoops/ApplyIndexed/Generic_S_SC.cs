using System;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ApplyIndexed {
    /// <summary>
    /// Class implements default broadcasting for 2-in 1 out Mixing functions.
    /// </summary>
    /// <typeparam name="Tin1">Type of first argument</typeparam>
    /// <typeparam name="Tin2">Type of second argument</typeparam>
    /// <typeparam name="Tout">Type of the out storage</typeparam>
    internal class Generic_S_SC<Tin1, Tin2, Tout> : BroadcastingBinaryMultiGenericBase_S_SC<Tin1, Array<Tin1>, InArray<Tin1>, OutArray<Tin1>, RetArray<Tin1>, Storage<Tin1>, Tin2, Array<Tin2>, InArray<Tin2>, OutArray<Tin2>, RetArray<Tin2>, Storage<Tin2>, Tout, Array<Tout>, InArray<Tout>, OutArray<Tout>, RetArray<Tout>, Storage<Tout>, Func<Tin1, Tin2, long, Tout>> {
        /// <summary>
        /// Parameterless constructor so the static field below can create the shared instance; all
        /// setup is in the base.
        /// </summary>
        public Generic_S_SC() : base() { }
        /// <summary>
        /// Each closed combination of Tin1, Tin2 and Tout gets its own static instance. The user
        /// function receives both elements and the long element index.
        /// </summary>
        internal static Generic_S_SC<Tin1, Tin2, Tout> Instance = new Generic_S_SC<Tin1, Tin2, Tout>();
    }
}
