/*
 * Computes the product of all elements of an int array as one int value.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Int32 : AccumulatingAllBase<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>, int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        #region Singleton pattern
        public Int32() : base() { }
        internal static Int32 Instance = new Int32();
        #endregion
        /// <summary>
        /// int products wrap under unchecked arithmetic, so [65536, 65536] yields 0; an empty A
        /// returns the start value 1.
        /// </summary>
        internal override void Strided(Storage<int> A, Storage<int> Ret) {
            int acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                int a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
