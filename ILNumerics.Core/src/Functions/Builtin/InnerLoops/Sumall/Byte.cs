/*
 * Adds every element of a byte storage into one sum of the same byte type and writes it to
 * position zero of Ret; an empty storage yields 0.
 */
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sumall {

    class Byte : AccumulatingAllBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, StorageLayer.Storage<byte>, byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, StorageLayer.Storage<byte>> {

        internal static Byte Instance = new Byte();

        internal override void Strided(StorageLayer.Storage<byte> A, StorageLayer.Storage<byte> Ret)
        {
            byte sum = 0;
            for (int i = 0; i < A.S.NumberOfElements; ++i)
            {
                byte v = A.GetValue(i);
                // The compound assignment casts back to byte, so in an unchecked context 200 plus
                // 100 stores 44.
                sum += v;
            }
            Ret.SetValueSeq(sum, 0);
        }
    }
}
