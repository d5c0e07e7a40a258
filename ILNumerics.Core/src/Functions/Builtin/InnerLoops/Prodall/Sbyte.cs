/*
 * Multiplies every element of an sbyte array into one sbyte product.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Sbyte : AccumulatingAllBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        #region Singleton pattern
        public Sbyte() : base() { }
        internal static Sbyte Instance = new Sbyte();
        #endregion
        /// <summary>
        /// The step runs in int and narrows to sbyte, so under unchecked arithmetic [16, 8] gives
        /// 128, stored as -128; an empty A yields 1, and a zero factor makes the result 0.
        /// </summary>
        internal override void Strided(Storage<sbyte> A, Storage<sbyte> Ret) {
            sbyte acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                sbyte a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
