/*
 * Reduces a whole complex array to one flag that is true when some element differs from
 * default(complex).
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Complex: AccumulatingAllBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Complex() : base() { }
        internal static Complex Instance = new Complex();
        #endregion
        /// <summary>
        /// Each element is compared with default(complex) through the complex inequality operator;
        /// the first unequal element ends the scan with true, and an empty A yields false.
        /// </summary>
        internal override void Strided(Storage<complex> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                complex a = A.GetValue(i);
                if (a != default(complex)) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
