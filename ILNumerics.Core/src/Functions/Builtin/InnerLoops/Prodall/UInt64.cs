/*
 * Multiplies every element of a ulong storage, read by sequential index, into a single product and
 * stores it at the first position of Ret through the shared Instance.
 */
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prodall {

    class UInt64 : AccumulatingAllBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, StorageLayer.Storage<ulong>, ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, StorageLayer.Storage<ulong>> {

        internal static UInt64 Instance = new UInt64();

        internal override void Strided(StorageLayer.Storage<ulong> A, StorageLayer.Storage<ulong> Ret)
        {
            // With zero elements the loop never runs and the result is 1; one zero element fixes
            // the result at 0.
            ulong prod = 1;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                ulong v = A.GetValue(i);
                prod = prod * v;
            }
            Ret.SetValueSeq(prod, 0);
        }
    }
}
