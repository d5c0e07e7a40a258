using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;

using ILNumerics.Core.Platforms;
using System;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Security.Permissions;
using Microsoft.Win32;

namespace RenbeRix
{
    /// <summary>
    /// Supports the license evaluation and re-validation for licensed ILNumerics components
    /// </summary>
    [SecuritySafeCritical]
    public class ILLicenseProvider : LicenseProvider
    {
        const string RegRoot = "Software\\ILNumerics\\ILNumerics_Ultimate_VS\\Licenses\\";
        public const string ga5llk91_tmp = "ga5llk91.tmp";
        public const string ILNumerics_deploy = "ILNumerics_deploy";
        public const string ilnumerics_licenses = "ilnumerics.licenses";

        public ILLicenseProvider() : base() { }

        /// <summary>
        /// Runtime mode looks up a machine-bound license installed on this computer, while every
        /// other usage mode is treated as a build and embeds runtime licenses into the calling
        /// assembly. An empty license means there is no installation here, so the embedded licenses
        /// have to be checked instead.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                try
                {
                    Trace.WriteLine(String.Format(
                        "ILNumerics runtime license request - Type: {0}, Instance: {1}",
                        type.ToString(), (instance != null ? instance.ToString() : "null")));
                    IEnumerable<ILRegRuntimeLicense> license = LicenseManager.GetLicenseForType<ILRegRuntimeLicense>(type);
                    if (license.Count() == 0)
                    {
                        Trace.WriteLine("No ILNumerics installation found. ILNumerics components will require valid runtime licenses to be embedded into all related assemblies.");
                        if (LicenseManager.AppDomainIsVerified)
                            Trace.WriteLine("Verifying embedded licenses for assemblies...");
                        return ILLicense.Empty;
                    }
                    else
                    {
                        // When several installed runtime licenses match, only the first one is
                        // used.
                        return license.First();
                    }
                }
                catch (LicenseException e)
                {
                    Trace.WriteLine(String.Format("No license found for type: {0}", type.ToString()));
                    Trace.WriteLine(String.Format("Reason: {0}", e.ToString()));
                    // If exceptions are not allowed, a failed lookup ends with null, and the
                    // caller treats null as "not licensed".
                    if (allowExceptions)
                        throw;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Licensing error: " + e.ToString());
                    if (allowExceptions)
                        throw;
                }
                // This is reached only after an exception was swallowed.
                return null;
            }
            else
            {
                DesignTimeLCBuild(context, type, instance);
                return ILLicense.Empty;
            }
        }

        public void DesignTimeNonLCBuild(Assembly assembly, string outputDirectory)
        {
            // A build that does not run through the license compiler always reports NoInstall.
            ErrorCodes ec = ErrorCodes.NoInstall;
            writeResponse(ec, assembly, outputDirectory);
        }

        /// <summary>
        /// errorCode starts out as "Success" and changes only for a missing install or a missing
        /// license. The finally block writes it even when an exception escapes.
        /// </summary>
        private void DesignTimeLCBuild(LicenseContext context, Type type, object instance)
        {
            string errorCode = "Success";
            try
            {
                // get the licenses of this machine
                if (LicenseManager.IsILNumericsInstalled)
                {
                    ILicenseContext lq = context as ILicenseContext;
                    IEnumerable<ILDevelopmentLicense> lics = null;
                    // A registry root taken from the context wins over the default RegRoot, so
                    // callers can redirect which set of licenses is used.
                    if (lq != null && !string.IsNullOrEmpty(lq.RegistryRoot))
                    {
                        lics = LicenseManager.GetLicenses<ILDevelopmentLicense>(lq.RegistryRoot, false);
                    }
                    else
                    {
                        lics = LicenseManager.GetLicenses<ILDevelopmentLicense>(RegRoot, false);
                    }
                    if (lics != null)
                    {
                        var asm = type.Assembly;
                        // get a list of the referenced ilnumerics components
                        AssemblyName[] ilasms = type.Assembly.GetReferencedAssemblies().Where(r => r.Name.StartsWith("ILNumerics.")).ToArray();
                        // for all of them, find the according license from the available list of licenses
                        foreach (AssemblyName ilasm in ilasms)
                        {
                            try
                            {
                                // If no development license matches, this loop does nothing and
                                // the reference is left without a key, with no error raised.
                                var asmLic = lics.Where(devlic => devlic.TargetAssemblySimpleName.Equals(ilasm.Name));
                                // take the first license matching the criteria
                                foreach (ILDevelopmentLicense dl in asmLic)
                                {
                                    try
                                    {
                                        var tgtType = getTargetTypeFor(dl);
                                        // create the runtime license
                                        ILAsmRuntimeLicense l = new ILAsmRuntimeLicense(asm, dl);
                                        // embed the runtime license 
                                        context.SetSavedLicenseKey(tgtType, l.LicenseKey);
                                        // Stop after the first license that yields a runtime key,
                                        // so each component gets exactly one embedded key.
                                        break;
                                    }
                                    catch (Exception e)
                                    {
                                        // assuming the license is invalid: try next from list
                                        continue;
                                    }
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                errorCode = "NoLicense";
                                // prepare a exception to throw (fail the compilation)
                                throw new LicenseException(type, instance,
                                    "RenbeRix: unable to find/embed runtime license for component: " + ilasm?.ToString() +
                                    "\r\nThe build will succeed but the resulting assembly will not run on machines without ILNumerics installed.\r\n" +
                                    "Make sure to compile the project on a machine having a valid development license of the component installed or remove the reference from your project and try again!\r\n" +
                                    string.Format("Diagnostic information: {0},Version:{1};Platform:{2};Machinekey:{3};RegistryRoot:{4};",
                                        Assembly.GetExecutingAssembly().Location,
                                        Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                        Environment.Is64BitProcess,
                                        LicenseManager.GetMachineHash(),
                                        lq?.RegistryRoot), ex);
                            }
                        }
                    }
                }
                else
                {
                    errorCode = "NoInstall";
                }
                return;
            }
            catch (Exception ex)
            {
                LogError("RenbeRix: an error occured while creating runtime licenses for the assembly " + type.Assembly?.ToString() +
                    "\r\nMake sure to have installed a complete set of valid ILNumerics licenses on this machine for all ILNumerics components (references) involved. Error information following below.");
                LogError(ex.ToString());
                // The error is logged and then rethrown, so the build still sees the failure.
                throw;
            }
            finally
            {
                // when running in the license compiler context: write a temporary file to communicate the result
                writeLCResponse(type, errorCode);
            }
        }
        private static void writeLCResponse(Type type, string errorCode)
        {
            // The response file is written only when the entry process name starts with "lc",
            // compared case-insensitively, and only when the ILNumerics_deploy folder exists in
            // the current directory.
            if (type == null || type.Assembly == null) return;
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null) return;
            if (!entryAssembly.GetName().Name.ToLower().StartsWith("lc")) return;
            // ok - we are in the context of a run time licensing process.
            // write output for the client
            if (Directory.Exists(ILNumerics_deploy))
            {
                try
                {
                    var hash = ILAsmRuntimeLicense.GetHash(type.Assembly);
                    // The file content has the form "<errorCode>|<assembly hash>", so the reader
                    // can tie the result to this exact assembly.
                    File.WriteAllText(ILNumerics_deploy + @"\ilnumerics.tmplic", errorCode + "|" + hash);
                }
                catch (UnauthorizedAccessException) { }
                catch (System.Security.SecurityException) { }
                catch (IOException) { }
            }
        }

        public ErrorCodes BuildDeployItem(Assembly assembly, string ouputPath)
        {
            ErrorCodes ec = ErrorCodes.Success;
            List<string> relevantEntries = new List<string>();
            // foundTypes keeps one key per licensed type name, and the first valid development
            // license wins. For example, two valid licenses for the same type give a single entry.
            List<string> foundTypes = new List<string>(); 
            try
            {
                if (LicenseManager.IsILNumericsInstalled)
                {
                    // get the licenses of this machine
                    var lics = LicenseManager.GetLicenses<ILDevelopmentLicense>(RegRoot, false);
                    if (lics != null)
                    {
                        foreach (ILDevelopmentLicense dl in lics)
                        {
                            try
                            {
                                ILAsmRuntimeLicense l = new ILAsmRuntimeLicense(assembly, dl);
                                if (!(foundTypes.Contains(l.TargetTypeName)))
                                {
                                    relevantEntries.Add(l.LicenseKey);
                                    foundTypes.Add(l.TargetTypeName);
                                }
                            }
                            catch (Exception ex)
                            {                                
                                // development license not valid? skip
                            }
                        }
                    }
                }
                else
                {
                    ec = ErrorCodes.NoInstall;
                }
                // potentially delete existing file ...
                string fn = Path.Combine(ouputPath, ilnumerics_licenses);
                // The file is deleted first because File.OpenWrite does not truncate, so a shorter
                // new file would otherwise leave old bytes behind at its end.
                if (File.Exists(fn))
                {
                    Console.WriteLine("ILNumerics: deleting: '" + fn + "'.");
                    File.Delete(fn);
                }
                Console.WriteLine("ILNumerics: writing to: '" + fn + "'.");
                using (Stream s = File.OpenWrite(fn))
                {
                    XmlSerializer sr = new XmlSerializer(typeof(LicItems));
                    // An empty Values array is still written when there is no install or no valid
                    // license, so the file always exists after a successful call.
                    sr.Serialize(s, new LicItems() { AssemblyName = assembly.FullName, Values = relevantEntries.ToArray() });
                }
                // This runs only after the license file has been written, so the status file is
                // never written for a build whose license file failed.
                writeResponse(ec, assembly, ouputPath);
            }
            catch (Exception ex)
            {
                LogError("RenbeRix: an error occured while creating runtime licenses for the assembly " + assembly?.ToString() +
                    "\r\nMake sure to have installed a complete set of valid ILNumerics licenses on this machine for all ILNumerics components referenced. Error details follow.");
                LogError(ex.ToString());
                throw;
            }
            return ec;
        }

        private static void writeResponse(ErrorCodes errorCode, Assembly targetAssembly, string outputPath)
        {
            // write response file
            try
            {
                string hash = ILAsmRuntimeLicense.GetHash(targetAssembly);
                string fn = Path.Combine(outputPath, ga5llk91_tmp);
                File.WriteAllText(fn, errorCode.ToString() + "|" + hash);
            }
            catch (UnauthorizedAccessException) { }
            catch (System.Security.SecurityException) { }
            catch (IOException) { }
        }

        /// <summary>
        /// Assemblies already loaded in the AppDomain are preferred, and loading by partial name is
        /// the fallback. Either failure throws InvalidOperationException.
        /// </summary>
        private Type getTargetTypeFor(ILLicense dl)
        {
            Assembly target = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(
                                                (assembly) => { return assembly.GetName().Name == dl.TargetAssemblySimpleName; });
            if (target == null)
                target = Assembly.LoadWithPartialName(dl.TargetAssemblySimpleName);
            if (target != null)
            {
                Type t = target.GetType(dl.TargetTypeName, false);
                if (t == null)
                {
                    throw new InvalidOperationException(String.Format("Unable to retrieve type '{0}' for embedding into assembly resources.", dl.TargetTypeName));
                }
                return t;
            }
            else
            {
                throw new InvalidOperationException(String.Format("Unable to load assembly '{0}' for creating assembly license embedded resource.", dl.TargetAssemblySimpleName));
            }

        }

        internal static void LogError(string p)
        {
            try
            {
                // Every failure to log is swallowed, including a missing event source or missing
                // permission, so logging can never hide the original error.
                using (EventLog eventLog = new EventLog("Application"))
                {
                    eventLog.Source = "Application";
                    eventLog.WriteEntry(p, EventLogEntryType.Warning, 101, 1);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public static string GetLicenseEmail()
        {
            return LicenseManager.GetLicenseEmail();
        }

        public static string GetDevLicenseKey(
            System.Guid guid,
            DateTime from,
            DateTime to,
            string typeName,
            string assemblyName,
            DateTime targetFrom,
            DateTime targetTo,
            bool isEvaluation,
            Version minVersion,
            Version maxVersion,
            string machineKey)
        {
            ILDevelopmentLicense l = new ILDevelopmentLicense(typeName, assemblyName, from, to, minVersion, maxVersion, isEvaluation, machineKey, targetFrom, targetTo);
            l.ID = guid;
            return l.LicenseKey;
        }
        public static string GetRegRTLicenseKey(
            System.Guid guid,
            DateTime from,
            DateTime to,
            string typeName,
            string assemblyName,
            bool isEvaluation,
            Version minVersion,
            Version maxVersion,
            string machineKey)
        {
            // A null or empty machine key binds the license to the current machine.
            if (string.IsNullOrEmpty(machineKey))
            {
                machineKey = LicenseManager.GetMachineHash();
            }
            ILRegRuntimeLicense l = new ILRegRuntimeLicense(typeName, assemblyName, from, to, minVersion, maxVersion, isEvaluation, machineKey);
            l.ID = guid;
            return l.LicenseKey;
        }

        public static string GetMachineHash()
        {
            return LicenseManager.GetMachineHash();
        }

        public static IEnumerable<ILLicense> GetLicenses(bool viewFilter = false)
        {
            // Passing null as the registry root is left for LicenseManager to resolve. Runtime
            // licenses come before development licenses in the result.
            var licenses = LicenseManager.GetLicenses<ILRegRuntimeLicense>(null, viewFilter).Concat(LicenseManager.GetLicenses<ILDevelopmentLicense>(null, viewFilter));
            return licenses;
        }

        public static void SetLicenses(string licenseKeysB64, string regRoot= RegRoot)
        {
            LicenseManager.SetLicenses(licenseKeysB64, regRoot);
        }

        public static string GetModuleNameFromType(string typeName)
        {
            if (typeName == null) throw new ArgumentNullException("invalid type name");
            // The name is trimmed before matching. Zero matches or more than one match both throw
            // NotSupportedException.
            var m = LicenseManager.LicensedModules.Where(_ => _.Item1 == typeName.Trim());
            if (m != null && m.Count() == 1)
            {
                return m.First().Item2;
            }
            throw new NotSupportedException("unknown or unsupported licensed type");
        }

        public static IEnumerable<string> LicensedModulesFullNames
        {
            get { return LicenseManager.LicensedModules.Select(lm => lm.Item1); }
        }

        public static IEnumerable<string> LicensedModulesDescription
        {
            get { return LicenseManager.LicensedModules.Select(lm => lm.Item2); }
        }

        public static void BeginRefreshLicenses(Action<LicensingSVCResponse> responseCallback, Guid guid, string email, Uri uri = null, string machineKey = null)
        {
            var ic = new LicSVCClient();
            // The call is asynchronous, and the result arrives only through responseCallback.
            ic.BeginDownloadLicenses(responseCallback, guid, email, uri, null, machineKey);
        }
    }
}
