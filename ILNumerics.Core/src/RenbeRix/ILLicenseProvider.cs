using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Security;
namespace RenbeRix {
    [SecuritySafeCritical]
    public class ILLicenseProvider : LicenseProvider {

        /// <summary>
        /// Must match LicenseManager.DefaultRegLicKeyLocationShared, which is where SetLicenses
        /// writes by default.
        /// </summary>
        const string RegRoot = @"Software\ILNumerics\ILNumerics_Ultimate_VS\Licenses\";

        public ILLicenseProvider() : base() {

        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {

            // Usage mode: runtime: attempt to find the user license for the type...
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                try {
                    Trace.WriteLine(string.Format("ILNumerics runtime license request - Type: {0}, Instance: {1}", type.ToString(), instance != null ? instance.ToString() : "null"));
                    var lic = ILLicenseManager.GetLicenseForType<ILRegRuntimeLicense>(type);
                    if (lic.Count() == 0) {
                        Trace.WriteLine("No ILNumerics installation found. ILNumerics components will require valid runtime licenses to be embedded into all related assemblies.");
                        if (ILLicenseManager.AppDomainIsVerified)
                            Trace.WriteLine("Verifying embedded licenses for assemblies...");
                        return ILLicense.Empty;
                    }
                    return lic.First();
                } catch (LicenseException le) {
                    Trace.WriteLine("No license found for type: {0}", type.ToString());
                    Trace.WriteLine("Reason: {0}", le.ToString());
                    if (allowExceptions)
                        throw;
                } catch (Exception generalException) {
                    Trace.WriteLine("Licensing error: " + generalException.ToString());
                    if (allowExceptions)
                        throw;
                }
                // Returning null tells the ComponentModel license manager that no valid license
                // exists. It is reached only when allowExceptions is false.
                return null;
            }
            // Holds one of "Success", "NoInstall" or "NoLicense". The finally block reports it
            // even when an exception leaves the method.
            string  licState = "Success";
            try {
                // Design time: turn new assemblies into runtime-licensed assemblies 
                if (ILLicenseManager.IsILNumericsInstalled) {
                    var licensedContext = context as IILLicenseContext;
                    IEnumerable<ILDevelopmentLicense> devLicenses = null;
                    // A context implementing IILLicenseContext may point to another registry root;
                    // otherwise the default root is used.
                    if (licensedContext != null && !string.IsNullOrEmpty(licensedContext.RegistryRoot)) {
                        devLicenses = ILLicenseManager.GetLicenses<ILDevelopmentLicense>(licensedContext.RegistryRoot);
                    } else {
                        devLicenses = ILLicenseManager.GetLicenses<ILDevelopmentLicense>(RegRoot);
                    }
                    if (devLicenses != null) {
                        var asm = type.Assembly;
                        AssemblyName[] afnNames = 
                            type.Assembly.GetReferencedAssemblies().Where(r => r.Name.StartsWith("ILNumerics.")).ToArray();
                        foreach (var asmName in afnNames) {
                            try {
                                // First throws InvalidOperationException when no development
                                // license targets this reference. getTargetTypeFor throws the same
                                // type, so both cases end up as "NoLicense".
                                var dl = devLicenses.First(devlic => devlic.TargetAssemblySimpleName.Equals(asmName.Name));
                                var rl = new ILAsmRuntimeLicense(asm, dl);
                                var targetType = getTargetTypeFor(dl);
                                // Saving the key in the context records the runtime license for
                                // the target type, so the build can embed it into the assembly.
                                context.SetSavedLicenseKey(targetType, rl.LicenseKey);
                            } catch (InvalidOperationException) {
                                licState = "NoLicense";
                                throw new LicenseException(type, instance,
                                    "RenbeRix: unable to find/embed runtime license for component: " + asmName +
                                                    "\r\nThe build will succeed but the resulting assembly will not run on machines without ILNumerics installed.\r\nMake sure to compile the project on a machine having a development license of the component installed or remove the reference from your project and try again!");
                            }
                        }
                    }
                } else {
                    licState = "NoInstall";
                }
            } catch (Exception e) {
                LogError("RenbeRix: an error occured while creating runtime licenses for the assembly " + type.Assembly + "\r\nMake sure to have installed a complete set of valid ILNumerics licenses on this machine for all ILNumerics components (references) involved. Error information following below.");
                LogError(e.ToString());
                throw;
            } finally {
                writeLCResponse(type, licState);
            }
            return ILLicense.Empty;
        }

	    private static void writeLCResponse(Type type, string errorCode) {
	        if (type == null || type.Assembly == null)
	            return;
		    var assembly = Assembly.GetEntryAssembly();
		    // Runs only inside a host whose entry assembly name starts with "lc" in any case, and
		    // only when ILNumerics_deploy exists in the current working directory.
		    if (assembly == null || !assembly.GetName().Name.ToLower().StartsWith("lc"))
		        return;

		    if (Directory.Exists("ILNumerics_deploy")) {
		        try {
                    var hash = ILAsmRuntimeLicense.GetHash(type.Assembly);
                    // The content is the state and the assembly hash separated by "|", e.g.
                    // "NoLicense|" followed by the hash. Write errors are ignored so they never
                    // hide the licensing result.
                    File.WriteAllText(@"ILNumerics_deploy\ilnumerics.tmplic", errorCode + "|" + hash);
		        } catch (UnauthorizedAccessException) {
		        } catch (System.Security.SecurityException) {
		        } catch (IOException) {
		        }
		    }
	    }

    	private Type getTargetTypeFor(ILLicense dl) {
            // An already loaded assembly is preferred, and loading by partial name is the
            // fallback. Either failure throws InvalidOperationException, which the caller treats
            // as a missing license.
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.GetName().Name == dl.TargetAssemblySimpleName);
            if (asm == null) {
                asm = Assembly.LoadWithPartialName(dl.TargetAssemblySimpleName);
                
            }
            if (asm != null) {
                var targetType = asm.GetType(dl.TargetTypeName, false);
                if (targetType == null)
                    throw new InvalidOperationException(string.Format("Unable to retrieve type '{0}' for embedding into assembly resources.", dl.TargetTypeName));
                return targetType;
            }
            throw new InvalidOperationException(string.Format("Unable to load assembly '{0}' for creating assembly license embedded resource.", dl.TargetAssemblySimpleName));
        }

        internal static void LogError(string p) {
            using (EventLog eventLog = new EventLog("Application")) {
                eventLog.Source = "Application";
                // Writes a Warning entry with event id 101 and category 1 to the Application log.
                eventLog.WriteEntry(p, EventLogEntryType.Warning, 101, 1);
            }
        }
        /// <summary>
        /// Return a license key for a development license for ILNumerics
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="type">a Type form the assembly the license is issued for (e.g. typeof(ILMath))</param>
        /// <param name="targetFrom">license validity starts</param>
        /// <param name="targetTo">license validity ends</param>
        /// <param name="isEvaluation">false if a regular license; true for an evaluation license</param>
        /// <returns></returns>
        public static string GetDevLicenseKey(Guid guid, DateTime from, DateTime to, Type type, 
                                              DateTime targetFrom, DateTime targetTo, bool isEvaluation, System.Version minVersion, 
                                              System.Version maxVersion, string machineKey) {
            // Unlike in GetRegRTLicenseKey, machineKey is passed through unchanged, even when
            // empty.
            var lic = new ILDevelopmentLicense(type.FullName, type.Assembly.GetName().Name, from, to, minVersion, maxVersion, isEvaluation, machineKey, targetFrom, targetTo);
            lic.ID = guid;
            return lic.LicenseKey;
        }

        public static string GetRegRTLicenseKey(Guid guid, DateTime from, DateTime to, Type type, bool isEvaluation, System.Version minVersion,
                                                System.Version maxVersion, string machineKey) {
            if (string.IsNullOrEmpty(machineKey))
                machineKey = ILLicenseManager.GetMachineHash();
            var lic = new ILRegRuntimeLicense(type.FullName, type.Assembly.GetName().Name, from, to, minVersion, maxVersion, isEvaluation, machineKey);
            lic.ID = guid;
            return lic.LicenseKey;
        }

        /// <summary>
        /// retrieve an identifier for the current machine and user.
        /// </summary>
        public static string GetMachineHash() {
            return ILLicenseManager.GetMachineHash();
        }

        /// <summary>
        /// Retrieves a list of all licenses stored in the current user registry
        /// (runtime and development licenses).
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ILLicense> GetLicenses() {
            // Concat compiles only because ILDevelopmentLicense derives from ILRegRuntimeLicense,
            // so both kinds come back in one sequence.
            IEnumerable<ILRegRuntimeLicense> ret = ILLicenseManager.GetLicenses<ILRegRuntimeLicense>(RegRoot).
                            Concat(ILLicenseManager.GetLicenses<ILDevelopmentLicense>(RegRoot));
            return ret;
        }

        /// <summary>
        /// Set the new (delegate) license key provided to the license management registry root
        /// </summary>
        /// <param name="licenseKeysB64"></param>
        /// <param name="reg_root"></param>
        public static void SetLicenses(string licenseKeysB64, string regRoot = ILLicenseManager.DefaultRegLicKeyLocationShared) {
            ILLicenseManager.SetLicenses(licenseKeysB64, regRoot);
        }

        /// <summary>
        /// Retrieve the module name for the given type name if one exists
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static string GetModuleNameFromType(string typeName) {
            if (typeName == null) throw new ArgumentNullException("invalid type name");
            // Compared case-sensitively after trimming the input. Zero or several matches both
            // throw NotSupportedException.
            var result = ILLicenseManager.LicensedModules.Where(m => m.Item1 == typeName.Trim());
            if (result != null && result.Count() == 1)
                return result.First().Item2;
            throw new NotSupportedException("unknown or unsupported licensed type");
        }

        /// <summary>
        /// List of full names of all licensed modules for which a ILLicense can be retrieved.
        /// </summary>
        public static IEnumerable<string> LicensedModulesFullNames {
            get { return ILLicenseManager.LicensedModules.Select(lm => lm.Item1); }
        }

        /// <summary>
        /// List of descriptive names of all licensed modules for which a ILLicense can be retrieved.
        /// </summary>
        public static IEnumerable<string> LicensedModulesDescription {
            get { return ILLicenseManager.LicensedModules.Select(lm => lm.Item2); }
        }
        /// <summary>
        /// Retrieves all licenses from the licensing server for the given customer
        /// </summary>
        /// <param name="responseCallback">Delegate taking a single argument, containing the result (type: ILLicensingSVCResponse)</param>
        /// <param name="guid">Customer identification. Supported methods for identifying:
        /// Machine based: use the ILNumerics machine hash (available through ILLicenseProvider.GetMachineHash() method)
        /// Customer based: use the customer ID (available after purchase)
        /// </param>
        /// <param name="email">Customer email</param>
        /// <param name="uri">Uri of the licensing webservice. Pass null to use the default.</param>
        /// <param name="machineKey">Pass a valid MachineKey if you want to force a different machine to use the credentials</param>
        public static void BeginRefreshLicenses(Action<ILLicensingSVCResponse> responseCallback, Guid guid, string email, Uri uri = null, string machineKey = null) {
            ILLicSVCClient svcClient = new ILLicSVCClient();
            // Returns at once; the outcome arrives through responseCallback.
            svcClient.BeginDownloadLicenses(responseCallback, guid, email, uri, null, machineKey);
        }
    }
}
