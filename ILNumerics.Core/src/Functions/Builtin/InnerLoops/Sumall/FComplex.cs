/*
 * Adds every element of an fcomplex storage into one fcomplex sum, read by index from 0 up to the
 * element count, and stores it at position zero of Ret. Accumulation stays in the element type.
 */
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sumall {

    class FComplex : AccumulatingAllBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, StorageLayer.Storage<fcomplex>, fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, StorageLayer.Storage<fcomplex>> {

        internal static FComplex Instance = new FComplex();

        internal override void Strided(StorageLayer.Storage<fcomplex> A, StorageLayer.Storage<fcomplex> Ret)
        {
            // The default-constructed struct has all fields zero and serves as the starting sum.
            fcomplex sum = new fcomplex();
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                fcomplex v = A.GetValue(i);
                sum += v;
            }
            Ret.SetValueSeq(sum, 0);
        }
    }
}
