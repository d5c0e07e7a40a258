/*
 * Multiplies all elements of a long storage, read by sequential index from 0 up to the element
 * count, into one product that is written to position zero of Ret.
 */
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class Int64 : AccumulatingAllBase<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, StorageLayer.Storage<long>, long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, StorageLayer.Storage<long>> {

        internal static Int64 Instance = new Int64();

        internal override void Strided(StorageLayer.Storage<long> A, StorageLayer.Storage<long> Ret)
        {
            long prod = 1;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                long v = A.GetValue(i);
                // The product stays a long, so in an unchecked context 2^32 times 2^32 wraps to 0.
                prod = prod * v;
            }
            Ret.SetValueSeq(prod, 0);
        }
    }
}
