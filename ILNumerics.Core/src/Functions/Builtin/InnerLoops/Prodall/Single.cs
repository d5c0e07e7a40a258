/*
 * Multiplies all elements of a float array into one float product.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Single : AccumulatingAllBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        #region Singleton pattern
        public Single() : base() { }
        internal static Single Instance = new Single();
        #endregion
        /// <summary>
        /// Float overflow gives infinity rather than wrapping, and a NaN element makes the result
        /// NaN; with no early exit, infinity times a later 0 gives NaN. An empty A yields 1.
        /// </summary>
        internal override void Strided(Storage<float> A, Storage<float> Ret) {
            float acc = 1; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                float a = A.GetValue(i);
                acc *= a;
            }
            Ret.SetValueSeq(acc);
        }
    }
}
