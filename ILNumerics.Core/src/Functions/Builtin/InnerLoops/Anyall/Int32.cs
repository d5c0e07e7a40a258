/*
 * Reduces an int array to one flag that is true when any element is nonzero.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Int32 : AccumulatingAllBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Int32() : base() { }
        internal static Int32 Instance = new Int32();
        #endregion
        /// <summary>
        /// acc starts false and flips at the first nonzero element, which also ends the loop, so
        /// later elements are never read; an empty A gives false.
        /// </summary>
        internal override void Strided(Storage<int> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                int a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
