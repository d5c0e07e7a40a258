/*
 * Declares a class whose constructor has LicenseManager validate it, using the ILLicenseProvider
 * named in its attribute.
 */
using ILNumerics;
using System.ComponentModel;
using RenbeRix;

namespace RenbeRix {
	[LicenseProvider(typeof(ILLicenseProvider))]
	public class ILLicHelper_a0d5915b76894f31be5de77f460373e3_ {
		public const string CH = "0FetIkEMj5khdclT7BA2ag==";
		public ILLicHelper_a0d5915b76894f31be5de77f460373e3_() {
			// Validate throws LicenseException when no valid license is granted, so construction
			// then fails.
			LicenseManager.Validate(typeof(ILLicHelper_a0d5915b76894f31be5de77f460373e3_), this);
		}
	}
}
