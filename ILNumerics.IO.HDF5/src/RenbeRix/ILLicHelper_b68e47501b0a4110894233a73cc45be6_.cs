/*
 * Constructing an instance runs LicenseManager.Validate through the attribute's license provider,
 * which throws LicenseException when validation fails.
 */
using System.ComponentModel;
using RenbeRix;
namespace RenbeRix {
    [LicenseProvider(typeof(ILLicenseProvider))]
    public class ILLicHelper_b68e47501b0a4110894233a73cc45be6_ {
        public const string CH = "Z8QwnZRzZZAzdaxalVGZvw==";

        public ILLicHelper_b68e47501b0a4110894233a73cc45be6_() {
            LicenseManager.Validate(typeof(ILLicHelper_b68e47501b0a4110894233a73cc45be6_), this);
        }
    }
}
