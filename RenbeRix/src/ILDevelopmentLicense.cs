using System;
using System.Security;

namespace RenbeRix
{
    /// <summary>
    /// A machine-bound development license: builds on this machine get runtime licenses
    /// (ILAsmRuntimeLicense) made from it, valid from TargetFrom to TargetTo.
    /// </summary>
    [Serializable]
    [SecuritySafeCritical]
    public class ILDevelopmentLicense : ILRegRuntimeLicense
    {
        internal DateTime TargetFrom { get; private set; }
        internal DateTime TargetTo { get; private set; }

        internal ILDevelopmentLicense(string typeName,
                string assemblyName,
                DateTime from,
                DateTime to,
                Version minVersion,
                Version maxVersion,
                bool isEvaluation,
                string machineKey,
                DateTime targetFrom,
                DateTime targetTo) :
            base(typeName, assemblyName, from, to, minVersion, maxVersion, isEvaluation, machineKey)
        {
            TargetFrom = targetFrom;
            TargetTo = targetTo;
        }
    }
}
