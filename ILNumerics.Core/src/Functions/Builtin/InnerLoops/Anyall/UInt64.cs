/*
 * Reduces a ulong array to one logical flag that is true when some element is nonzero.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class UInt64 : AccumulatingAllBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public UInt64() : base() { }
        internal static UInt64 Instance = new UInt64();
        #endregion
        /// <summary>
        /// acc only moves from false to true, once, and the break ends the scan there; an empty or
        /// all-zero A stores false through SetValueSeq.
        /// </summary>
        internal override void Strided(Storage<ulong> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                ulong a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
