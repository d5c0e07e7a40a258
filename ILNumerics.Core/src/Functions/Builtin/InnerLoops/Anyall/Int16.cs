/*
 * Tests a short array for any nonzero element and stores the result as one logical scalar.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Int16 : AccumulatingAllBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Int16() : base() { }
        internal static Int16 Instance = new Int16();
        #endregion
        /// <summary>
        /// For [0, -2, 0] the loop stops at index 1 with true, since negative values count as
        /// nonzero; an empty A stores false.
        /// </summary>
        internal override void Strided(Storage<short> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                short a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
