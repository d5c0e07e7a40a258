using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.EqualTo {
    /// <summary> 
    /// Class implements default broadcasting for logical functions.
    /// </summary>
    /// <typeparam name="Tx">bool</typeparam>
    internal class Bool : BroadcastingLogicalBase<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        /// <summary>
        /// Bool uses the Logical array family instead of Array&lt;bool&gt;, so the base gets
        /// LogicalStorage types.
        /// </summary>
        internal static Bool Instance = new Bool();
        protected override bool Operation(bool a, bool b) => a == b;
    }

}
