/*
 * Determines whether any element of a long array is nonzero, yielding one logical value.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    /// <summary>
    /// The first six type arguments match the long input storage taken by Strided, the last six the
    /// logical storage it writes to.
    /// </summary>
    class Int64 : AccumulatingAllBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Int64() : base() { }
        internal static Int64 Instance = new Int64();
        #endregion
        internal override void Strided(Storage<long> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                long a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
