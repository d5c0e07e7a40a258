/*
 * Computes the product of all elements of a ushort array as one ushort in Ret.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class UInt16 : AccumulatingAllBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>, ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        #region Singleton pattern
        public UInt16() : base() { }
        internal static UInt16 Instance = new UInt16();
        #endregion
        /// <summary>
        /// Each multiply happens in int and narrows to ushort; under unchecked arithmetic [256,
        /// 256] gives 65536, stored as 0. An empty A yields 1.
        /// </summary>
        internal override void Strided(Storage<ushort> A, Storage<ushort> Ret) {
            ushort acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                ushort a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
