/*
 * Adds every element of an sbyte storage, read by sequential index, into one sbyte sum that is
 * written to the first slot of Ret; an empty storage yields 0.
 */
using System;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sumall {

    class Sbyte : AccumulatingAllBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, StorageLayer.Storage<sbyte>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, StorageLayer.Storage<sbyte>> {

        internal static Sbyte Instance = new Sbyte();

        internal override void Strided(StorageLayer.Storage<sbyte> A, StorageLayer.Storage<sbyte> Ret)
        {
            sbyte sum = 0;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                sbyte v = A.GetValue(i);
                // The result is cast back to sbyte, so in an unchecked context 100 plus 100 stores
                // -56.
                sum += v;
            }
            Ret.SetValueSeq(sum, 0);
        }
    }
}
