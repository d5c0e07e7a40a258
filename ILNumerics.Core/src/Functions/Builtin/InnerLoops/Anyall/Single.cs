/*
 * Reports whether a float array has any nonzero element, as one logical scalar.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Single : AccumulatingAllBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Single() : base() { }
        internal static Single Instance = new Single();
        #endregion
        /// <summary>
        /// NaN compares unequal to 0 and counts as nonzero, while -0.0f compares equal and does
        /// not; the scan breaks at the first hit, and an empty A gives false.
        /// </summary>
        internal override void Strided(Storage<float> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                float a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
