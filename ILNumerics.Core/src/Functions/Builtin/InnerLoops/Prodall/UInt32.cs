/*
 * Multiplies all elements of a uint array into one uint product.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class UInt32 : AccumulatingAllBase<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>, uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {
        #region Singleton pattern
        public UInt32() : base() { }
        internal static UInt32 Instance = new UInt32();
        #endregion
        /// <summary>
        /// uint products wrap modulo 2^32 under unchecked arithmetic, so [65536, 65536] yields 0;
        /// an empty A yields 1, and a zero element makes the result 0.
        /// </summary>
        internal override void Strided(Storage<uint> A, Storage<uint> Ret) {
            uint acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                uint a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
