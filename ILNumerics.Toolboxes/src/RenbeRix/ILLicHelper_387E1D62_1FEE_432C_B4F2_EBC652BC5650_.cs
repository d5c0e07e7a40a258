/*
 * Declares a class that holds one public string constant and has an empty public constructor.
 */
namespace RenbeRix {
	public class ILLicHelper_387E1D62_1FEE_432C_B4F2_EBC652BC5650_ {
		public const string CH       = "lDfNipPfI18RRxOYahtCBOltihI=";

		public ILLicHelper_387E1D62_1FEE_432C_B4F2_EBC652BC5650_() {}
	}
}
