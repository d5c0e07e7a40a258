/*
 * Collapses a long array into one logical value, true when no element is zero and also true for an
 * empty array.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Allall {

    class Int64 : AccumulatingAllBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Int64() : base() { }
        internal static Int64 Instance = new Int64();
        #endregion
        /// <summary>
        /// acc starts true and is cleared at the first zero, which also ends the scan; the flag is
        /// then written into Ret.
        /// </summary>
        internal override void Strided(Storage<long> A, LogicalStorage Ret) {
            bool acc = true; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                long a = A.GetValue(i);
                if (a == 0) {
                    acc = false; break;
                }
            }
            Ret.Assign(Ret.SetValue(acc), true);
        }
    }
}
