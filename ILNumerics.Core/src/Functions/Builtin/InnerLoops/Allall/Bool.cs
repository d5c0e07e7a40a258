/*
 * Reduces a whole logical array to one flag, true only when every element is true.
 */
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Allall {
    class Bool : AccumulatingAllBase<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Bool() : base() { }
        internal static Bool Instance = new Bool();
        #endregion
        /// <summary>
        /// Scans in linear index order and stops at the first false; an empty A keeps acc true, so
        /// the stored result is true.
        /// </summary>
        internal override void Strided(LogicalStorage A, LogicalStorage Ret) {
            bool acc = true; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                bool a = A.GetValue(i);
                if (!a) {
                    acc = false; break;
                }
            }
            Ret.Assign(Ret.SetValue(acc), true);
        }
    }
}
