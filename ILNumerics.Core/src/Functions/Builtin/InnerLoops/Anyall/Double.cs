/*
 * Reports whether a double array holds any nonzero element, as one logical value.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Double : AccumulatingAllBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Double() : base() { }
        internal static Double Instance = new Double();
        #endregion
        /// <summary>
        /// NaN != 0 is true, so a NaN counts as nonzero and [0, NaN] gives true, while -0.0 equals
        /// zero; the scan stops at the first hit and an empty A gives false.
        /// </summary>
        internal override void Strided(Storage<double> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                double a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
