/*
 * Computes the product of every element of an fcomplex array as one fcomplex value in Ret.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class FComplex : AccumulatingAllBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        #region Singleton pattern
        public FComplex() : base() { }
        internal static FComplex Instance = new FComplex();
        #endregion
        /// <summary>
        /// Starts from 1, which an empty A returns unchanged; the loop never breaks early, so all
        /// elements are read even once acc has become zero.
        /// </summary>
        internal override void Strided(Storage<fcomplex> A, Storage<fcomplex> Ret) {
            fcomplex acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                fcomplex a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
