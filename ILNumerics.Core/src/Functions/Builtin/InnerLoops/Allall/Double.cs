/*
 * Reduces a whole double array to one flag, true only when no element equals zero.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Allall {

    class Double : AccumulatingAllBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Double() : base() { }
        internal static Double Instance = new Double();
        #endregion
        /// <summary>
        /// Stops at the first zero; -0.0 counts as zero and NaN as nonzero because NaN == 0 is
        /// false, so [1, NaN] gives true. An empty A gives true.
        /// </summary>
        internal override void Strided(Storage<double> A, LogicalStorage Ret) {
            bool acc = true; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                double a = A.GetValue(i);
                if (a == 0) {
                    acc = false; break;
                }
            }
            Ret.Assign(Ret.SetValue(acc), true);
        }
    }
}
