/*
 * Adds all elements of a float storage into one float sum and writes it to position zero of Ret;
 * an empty storage yields 0.
 */
using System;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sumall {

    class Single : AccumulatingAllBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, StorageLayer.Storage<float>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, StorageLayer.Storage<float>> {

        internal static Single Instance = new Single();

        internal override void Strided(StorageLayer.Storage<float> A, StorageLayer.Storage<float> Ret)
        {
            float sum = 0;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                float v = A.GetValue(i);
                // The sum is kept in float precision, so adding 1 to 16777216 leaves 16777216, and
                // element order can change the result.
                sum += v;
            }
            Ret.SetValueSeq(sum, 0);
        }
    }
}
