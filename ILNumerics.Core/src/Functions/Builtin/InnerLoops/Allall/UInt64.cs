/*
 * Tests whether every element of a ulong array is nonzero and stores the answer as one logical
 * value.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Allall {

    class UInt64 : AccumulatingAllBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public UInt64() : base() { }
        /// <summary>
        /// Static shared instance, created once when the type is initialized.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
        #endregion
        /// <summary>
        /// Only a zero can clear acc, so [7, 2] reads both elements and stores true.
        /// </summary>
        internal override void Strided(Storage<ulong> A, LogicalStorage Ret) {
            bool acc = true; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                ulong a = A.GetValue(i);
                if (a == 0) {
                    acc = false; break;
                }
            }
            Ret.Assign(Ret.SetValue(acc), true);
        }
    }
}
