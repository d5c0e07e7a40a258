/*
 * Reduces a whole logical array to one flag that is true when at least one element is true.
 */
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {
    class Bool : AccumulatingAllBase<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Bool() : base() { }
        internal static Bool Instance = new Bool();
        #endregion
        /// <summary>
        /// acc starts false, so an empty A gives false; the scan ends at the first true element and
        /// the flag goes to Ret through SetValueSeq.
        /// </summary>
        internal override void Strided(LogicalStorage A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                bool a = A.GetValue(i);
                if (a) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
