using RenbeRix;
using RenbeRix.Internal;
using System;
using System.Security;

namespace RenbeRix
{
    /// <summary>
    /// Class EmptyLicense ... a placeholder for a not returned license object
    /// </summary>
    [SecuritySafeCritical]
    public class EmptyLicense : ILLicense
    {
        /// <summary>
        /// Gets the license key.
        /// </summary>
        /// <value>The license key.</value>
        public override string LicenseKey
        {
            // Callers get an empty key instead of null, so string operations on LicenseKey do not
            // need a null check.
            get { return String.Empty; }
        }
        /// <summary>
        /// Releases all resource used by this <see cref="EmptyLicense"/> object.
        /// </summary>
        public override void Dispose()
        {
            // it's empty inside... nothing to dispose.
        }
    }
}
