/*
 * Multiplies every element of a double storage into one product and writes it to the first slot of
 * Ret. The one shared Instance is enough because Strided keeps no state between calls.
 */
using System;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Double : AccumulatingAllBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, StorageLayer.Storage<double>, double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, StorageLayer.Storage<double>> {

        internal static Double Instance = new Double();

        internal override void Strided(StorageLayer.Storage<double> A, StorageLayer.Storage<double> Ret)
        {
            // Starting at 1 makes an empty input yield 1, and any element equal to 0 makes the
            // product 0.
            double prod = 1;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                double v = A.GetValue(i);
                prod = prod * v;
            }
            Ret.SetValueSeq(prod, 0);
        }
    }
}
