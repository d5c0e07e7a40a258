/*
 * Holds one fixed, encoded string constant.
 */
namespace RenbeRix
{
    public class ILLicHelper_387E1D62_1FEE_432C_B4F2_EBC652BC5650_
    {
        public static readonly string CH7 = "tmLJynVWBodX7vrujudzpj/2i0A=";
    }
}
