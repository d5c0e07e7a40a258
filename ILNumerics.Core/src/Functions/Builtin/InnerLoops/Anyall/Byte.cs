/*
 * Reports whether any element of a byte array is nonzero, as one logical value.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Byte : AccumulatingAllBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Byte() : base() { }
        internal static Byte Instance = new Byte();
        #endregion
        /// <summary>
        /// Breaks at the first nonzero byte, so [0, 0, 9, 4] reads three elements and yields true;
        /// an empty or all-zero A yields false.
        /// </summary>
        internal override void Strided(Storage<byte> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                byte a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
