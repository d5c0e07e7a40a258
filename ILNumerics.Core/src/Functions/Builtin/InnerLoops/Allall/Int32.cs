/*
 * Reduces a whole int array to one flag that is true only when every element is nonzero.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Allall {

    class Int32 : AccumulatingAllBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Int32() : base() { }
        internal static Int32 Instance = new Int32();
        #endregion
        /// <summary>
        /// Reads elements by linear index and breaks at the first zero, so [3, 0, 5] stops at index
        /// 1 with false; an empty A yields true.
        /// </summary>
        internal override void Strided(Storage<int> A, LogicalStorage Ret) {
            bool acc = true; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                int a = A.GetValue(i);
                if (a == 0) {
                    acc = false; break;
                }
            }
            Ret.Assign(Ret.SetValue(acc), true);
        }
    }
}
