/*
 * Reduces an sbyte array to a single logical flag telling whether any element is nonzero.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Anyall {

    class Sbyte : AccumulatingAllBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        #region Singleton pattern
        public Sbyte() : base() { }
        internal static Sbyte Instance = new Sbyte();
        #endregion
        /// <summary>
        /// Stops reading at the first nonzero value, so [0, -128] yields true after two reads; an
        /// empty or all-zero array yields false.
        /// </summary>
        internal override void Strided(Storage<sbyte> A, LogicalStorage Ret) {
            bool acc = false; long c = A.S.NumberOfElements;
            for (int i = 0; i < c; i++) {
                sbyte a = A.GetValue(i);
                if (a != 0) {
                    acc = true; break;
                }
            }
            Ret.SetValueSeq(acc);
        }
    }
}
