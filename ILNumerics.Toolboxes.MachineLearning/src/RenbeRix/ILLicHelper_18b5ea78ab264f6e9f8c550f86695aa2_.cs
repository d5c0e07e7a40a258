/*
 * Creating an instance validates a license for this type through ILLicenseProvider, passing the
 * instance itself to the provider.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

using RenbeRix;

namespace RenbeRix {
	[LicenseProvider(typeof(ILLicenseProvider))]
	public class ILLicHelper_18b5ea78ab264f6e9f8c550f86695aa2_ {
		public const string CH = "RahHb+0VJwZW12R/7qCJ0A==";
		
		public ILLicHelper_18b5ea78ab264f6e9f8c550f86695aa2_() {
			LicenseManager.Validate(typeof(ILLicHelper_18b5ea78ab264f6e9f8c550f86695aa2_),this);
		}
	}
}
