using System;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace RenbeRix
{
    /// <summary>
    /// A runtime license embedded into an assembly: made at build time from a development license,
    /// it covers the development license's target type for the assembly it was made for.
    /// </summary>
    [SecuritySafeCritical]
    internal class ILAsmRuntimeLicense : ILLicense
    {
        /// <summary>
        /// The hash of the assembly this license is bound to
        /// </summary>
        internal string AssemblyHash { get; private set; }

        internal ILAsmRuntimeLicense(Assembly assembly, ILDevelopmentLicense developmentLicense) :
            base(developmentLicense.TargetTypeName, developmentLicense.TargetAssemblySimpleName,
                 developmentLicense.TargetFrom, developmentLicense.TargetTo,
                 developmentLicense.MinVersion, developmentLicense.MaxVersion, developmentLicense.IsEvaluation)
        {
            AssemblyHash = GetHash(assembly);
        }

        /// <summary>
        /// Identifies an assembly by its full name (name, version, culture, public key token)
        /// </summary>
        internal static string GetHash(Assembly assembly)
        {
            var md5 = MD5.Create();
            return Convert.ToBase64String(md5.ComputeHash(Encoding.Unicode.GetBytes(assembly.FullName)));
        }
    }
}
