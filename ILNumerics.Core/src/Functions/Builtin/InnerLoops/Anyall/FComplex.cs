/*
 * Reduces a whole fcomplex array to one flag, true when at least one element is not equal to
 * default(fcomplex).
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class FComplex: AccumulatingAllBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public FComplex() : base() { }
        internal static FComplex Instance = new FComplex();
        #endregion
        /// <summary>
        /// Uses the fcomplex != operator; the loop ends at the first element that differs, and an
        /// empty or all-default A leaves acc false.
        /// </summary>
        internal override void Strided(Storage<fcomplex> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                fcomplex a = A.GetValue(i);
                if (a != default(fcomplex)) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
