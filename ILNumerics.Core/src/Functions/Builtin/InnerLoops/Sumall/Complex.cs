/*
 * Adds all elements of a complex storage, read by sequential index, into one complex sum written
 * to the first slot of Ret; an empty storage leaves the starting value unchanged.
 */
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sumall {

    class Complex : AccumulatingAllBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, StorageLayer.Storage<complex>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, StorageLayer.Storage<complex>> {

        internal static Complex Instance = new Complex();

        internal override void Strided(StorageLayer.Storage<complex> A, StorageLayer.Storage<complex> Ret)
        {
            // The default-constructed struct, with all fields zero, is the starting value of the
            // sum.
            complex sum = new complex();
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                complex v = A.GetValue(i);
                sum += v;
            }
            Ret.SetValueSeq(sum, 0);
        }
    }
}
