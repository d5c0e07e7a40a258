/*
 * Sums all elements of a short storage into a single short and writes it to position zero of Ret;
 * a storage with no elements yields 0.
 */
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sumall {

    class Int16 : AccumulatingAllBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, StorageLayer.Storage<short>, short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, StorageLayer.Storage<short>> {

        internal static Int16 Instance = new Int16();

        internal override void Strided(StorageLayer.Storage<short> A, StorageLayer.Storage<short> Ret)
        {
            short sum = 0;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                short v = A.GetValue(i);
                // The sum keeps type short, so in an unchecked context 30000 plus 30000 wraps to
                // -5536.
                sum += v;
            }
            Ret.SetValueSeq(sum, 0); 
        }
    }
}
