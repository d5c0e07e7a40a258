/*
 * Reduces a uint array to one flag that is true as soon as any element is nonzero.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class UInt32 : AccumulatingAllBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public UInt32() : base() { }
        internal static UInt32 Instance = new UInt32();
        #endregion
        /// <summary>
        /// Elements are read by linear index from 0; for [0, 0, 1] three reads give true, and an
        /// empty A gives false.
        /// </summary>
        internal override void Strided(Storage<uint> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                uint a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
