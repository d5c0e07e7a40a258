/*
 * Supplies logical OR for Logical arrays: Operation returns a || b for each element pair, and the
 * inherited broadcasting logical base applies it across both operands' shapes.
 */
using LogicalStorage = ILNumerics.Core.StorageLayer.LogicalStorage;
using ctypes = ILNumerics.Core;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Or
{
    internal class Bool : BroadcastingLogicalBase<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>
    {
        #region loops declaration

        public Bool() { }
        
        #endregion

        internal static Bool Instance = new Bool();
        protected override bool Operation(bool a, bool b) => a || b;
      
    }
}
