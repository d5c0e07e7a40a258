using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security;

namespace RenbeRix
{
    /// <summary>
    /// Grants a type the runtime license installed for it on this machine and refuses every type
    /// for which the license lookup finds none.
    /// </summary>
    [SecuritySafeCritical]
    public class RuntimeLicenseProvider : LicenseProvider
    {
        public RuntimeLicenseProvider() : base() { }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            ILRegRuntimeLicense license = null;
            try
            {
                license = LicenseManager.GetLicenseForType<ILRegRuntimeLicense>(type).FirstOrDefault();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Licensing error: " + e.ToString());
                if (allowExceptions)
                    throw;
            }
            if (license == null && allowExceptions)
                throw new LicenseException(type, instance, "No runtime license found for type: " + type.FullName);
            return license;
        }
    }
}
