/*
 * Multiplies all elements of a complex array into one complex product and stores it in Ret.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Complex : AccumulatingAllBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        #region Singleton pattern
        public Complex() : base() { }
        internal static Complex Instance = new Complex();
        #endregion
        /// <summary>
        /// acc starts from 1, converted to complex, so an empty A yields 1; there is no early exit,
        /// so every element is multiplied in even after a zero factor.
        /// </summary>
        internal override void Strided(Storage<complex> A, Storage<complex> Ret) {
            complex acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                complex a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
