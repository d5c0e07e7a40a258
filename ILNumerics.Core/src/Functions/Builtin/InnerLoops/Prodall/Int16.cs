/*
 * Multiplies all elements of a short array into one short product.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Int16 : AccumulatingAllBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>, short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
        #region Singleton pattern
        public Int16() : base() { }
        internal static Int16 Instance = new Int16();
        #endregion
        /// <summary>
        /// The multiply is done in int and cast back to short, so under unchecked arithmetic [300,
        /// 300] gives 90000, stored as 24464; an empty A gives 1.
        /// </summary>
        internal override void Strided(Storage<short> A, Storage<short> Ret) {
            short acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                short a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
