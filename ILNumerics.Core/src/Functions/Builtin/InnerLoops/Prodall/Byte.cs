/*
 * Multiplies every element of a byte array into one byte product.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Byte : AccumulatingAllBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>, byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {
        #region Singleton pattern
        public Byte() : base() { }
        internal static Byte Instance = new Byte();
        #endregion
        /// <summary>
        /// Each step multiplies in int and narrows back to byte, so under unchecked arithmetic, the
        /// C# default, the product wraps modulo 256: [16, 32] gives 512, stored as 0. An empty A
        /// gives 1.
        /// </summary>
        internal override void Strided(Storage<byte> A, Storage<byte> Ret) {
            byte acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                byte a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
