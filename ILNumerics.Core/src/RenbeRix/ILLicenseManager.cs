using System;
using System.Reflection;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Security;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Concurrent;

namespace RenbeRix {
    /// <summary>
    /// Manage ILNumerics license codes by storing or retrieving them from 
    /// the user registry and by verifying runtime licenses embedded into assemblies.
    /// </summary>
    [SecuritySafeCritical]
    internal class LicenseManager {
        readonly HashSet<Type> licensedTypes = new HashSet<Type>();

        internal static LicenseManager Current {
            get { return m_instance; }
        }

        /// <summary>
        /// Adding a type twice has no effect. The set is not synchronized, so concurrent
        /// registration needs outside locking.
        /// </summary>
        internal void RegisterType(Type type) {
            if (!licensedTypes.Contains(type)) {
                licensedTypes.Add(type);
            }
        }

        internal bool IsRegistered(Type type) {
            return licensedTypes.Contains(type);
        }

        internal static bool AppDomainIsVerified {
            get {
                if (!verified.HasValue) {
                    VerifyAssemblies();
                }
                return true;
            }
        }

        internal const string DefaultRegLicKeyLocationBase =
           @"Software\ILNumerics\ILNumerics_Ultimate_VS\";

        internal const string DefaultRegLicKeyLocationShared =
            @"Software\ILNumerics\ILNumerics_Ultimate_VS\Licenses\";
        internal const string DefaultRegInstallDirKeyLocation32Bit =
            @"Software\ILNumerics\ILNumerics Ultimate VS";
        /// <summary>
        /// Item1 is a full type name and must stay unique, because GetModuleNameFromType rejects
        /// both zero and several matches.
        /// </summary>
        internal static readonly IList<Tuple<string, string>> LicensedModules = new List<Tuple<string, string>> {
            new Tuple<string, string>("ILNumerics.ILMath", "Computing Engine"),
            new Tuple<string, string>("ILNumerics.Drawing.ILScene", "Visualization Engine"),
            new Tuple<string, string>("ILNumerics.IO.HDF5.H5File", "HDF5 API"),
            new Tuple<string, string>("ILNumerics.VSExtension.VSVersion", "Visual Studio Extension"),
            new Tuple<string, string>("ILNumerics.Toolboxes.Optimization", "Optimization Toolbox"),
            new Tuple<string, string>("ILNumerics.Toolboxes.Statistics", "Statistics Toolbox"),
            new Tuple<string, string>("ILNumerics.Toolboxes.MachineLearning", "Machine Learning Toolbox")
        };

        private const string ILNumericsLicenseResourceName = "ilnumerics.lic";

        private static readonly ConcurrentDictionary<string, bool> m_assemblyCache = new ConcurrentDictionary<string, bool>();
        private static readonly object s_typesCacheSyncObject = new object();
        private static readonly LicenseManager m_instance = new LicenseManager();
        private static readonly Nullable<bool> verified = null;

        /// <summary>
        /// Get the uri for the licensing web service
        /// </summary>
        internal static readonly string LicenseDefaultWebSVCUri = @"http://licensing.example/licsvc.php";

        private object m_lockObject = new object();

        internal static IEnumerable<T> GetLicenses<T>(string root = DefaultRegLicKeyLocationShared, bool viewFilter = false) 
        where T : ILLicense {
            // Type.Name carries no namespace, so clsName is the plain type name.
            var l0 = typeof(T).Name.ToString().Split('.');
            var clsName = l0[l0.Length - 1];
            IEnumerable<string> l1 = LicenseManager.GetLicensesStringsFromRegistry(root ?? DefaultRegLicKeyLocationShared);

            // retrieve all licenses of the requested type
            IEnumerable<T> licenses = l1.Where(code => code.Contains(clsName))
                                        .Select(l2 => ILLicense.Create(l2, viewFilter) as T)
                                        .Where(l3 => l3 != null);
            return licenses;
        }

        internal static IEnumerable<T> GetLicenseForType<T>(Type type)
            where T : ILLicense {

                // Exact match on the full type name, so a license for a base or derived type does
                // not apply.
                var licenses = GetLicenses<T>().Where(l => l.TargetTypeName == type.FullName);
            return licenses;
        }

        /// <summary>
        /// Calculate a string describing ALL relevant hardware and software which should determine
        /// the (development) license
        /// </summary>
        /// <returns></returns>
        internal static string GetMachineHash() {
            var md5 = MD5.Create();
            var osVers = GetOSVerionsString();
            // machine name / os version / processor count / user name:
            var info = Environment.MachineName + osVers + Environment.ProcessorCount + Environment.UserName; 
            // The 16-byte MD5 digest always encodes to 24 Base64 characters ending in "==". A
            // change in any input (machine name, OS version, processor count or user name) gives a
            // different hash.
            return Convert.ToBase64String(md5.ComputeHash(Encoding.Unicode.GetBytes(info)));
        }

        /// <summary>
        /// Verifies at AppDomain level, that other existing assemblies AND future
        /// assemblies loaded are verified to have a valid runtime licenses for
        /// all ILNumerics components or ILNumerics is installed at the machine
        /// </summary>
        internal static void VerifyAssemblies() {
            // The handler is attached before the existing assemblies are scanned, so an assembly
            // loaded during the scan is still verified.
            AppDomain.CurrentDomain.AssemblyLoad += (_s, _a) =>
                LicenseManager.VerifyAssembly(_a.LoadedAssembly);
            // Dynamic assemblies are skipped here because reading manifest resources is not
            // supported on them.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (!assembly.IsDynamic) LicenseManager.VerifyAssembly(assembly);
        }

        /// <summary>
        /// verify that this assembly has either proper license files embedded for the 
        /// referenced ILNumerics assemblies or ILNumerics is installed at the machine.
        /// Throw otherwise.
        /// </summary>
        /// <param name="assembly"></param>
        internal static void VerifyAssembly(Assembly assembly) {
            // Only successful verifications are cached, keyed by full assembly name. An assembly
            // that failed is checked again on every call and throws again.
            if (m_assemblyCache.ContainsKey(assembly.FullName) && m_assemblyCache[assembly.FullName])
                return; // assembly was proved to be licensed before
            AssemblyName[] ilnAssemblies =
                assembly.GetReferencedAssemblies().Where(r => r.Name.StartsWith("ILNumerics.")).ToArray();
            List<AssemblyName> refs = ilnAssemblies.ToList();
            // Assemblies without ILNumerics references return before the cache write, so they are
            // scanned again on each call. This only costs the reference enumeration.
            if (ilnAssemblies.Length == 0) return; // quick exit if no ILNumerics.* component is used

            // retrieve embedded runtime licenses
            IEnumerable<ILAsmRuntimeLicense> licensesLoaded;
            if (GetLicensesFromAssembly(assembly, out licensesLoaded)) {
                // verify that all referenced modules are covered
                foreach (var reference in ilnAssemblies) {
                    // A license covers a reference only if it has the same simple assembly name,
                    // its inclusive version range contains the referenced version, and the current
                    // local time lies inside its inclusive From..To window.
                    if (!licensesLoaded.Any(al =>
                                       al.TargetAssemblySimpleName == reference.Name &&
                                       al.MinVersion <= reference.Version && al.MaxVersion >= reference.Version &&
                                       al.From <= DateTime.Now && al.To >= DateTime.Now))
                        break;
                    refs.Remove(reference);
                }
            }
            // refs still holds every reference when no embedded license resource exists or none of
            // its entries parsed, so all of them are reported.
            if (refs.Count() > 0) {
                string missingRefs = String.Join("\r\n", refs.Select(m => m.FullName));
                throw new LicenseException(typeof(object), assembly,
                    string.Format("A valid license for the following ILNumerics component(s) could not be found for the assembly '{0}'! Make sure that the assembly was built on a system which has a valid license for the components installed! Otherwise remove the reference(s) to the component(s) from the assembly and rebuild it!\r\n{1}", assembly.FullName, missingRefs));
            }
            // Reached only when every ILNumerics reference is covered.
            m_assemblyCache[assembly.FullName] = true;
        }

        internal static bool IsILNumericsInstalled {
            get {
                try {
                    // Reads through the 32-bit registry view. The result is true only for a
                    // non-empty LicenseKey value, and access errors count as not installed.
                    using (RegistryKey regKey = RegistryKey.OpenBaseKey(
                                                  RegistryHive.CurrentUser, RegistryView.Registry32)) {
                        // Did we actually get something from the registry?
                        if (regKey != null) {
                            // Open Key read-only, and attempt to retrieve the LicenseKey value
                            using (RegistryKey drvKey = regKey.OpenSubKey(DefaultRegLicKeyLocationBase)) {
                                if (drvKey != null) {
                                    object regValue = drvKey.GetValue("LicenseKey");
                                    if (!object.Equals(regValue, null) &&
                                        regValue.ToString().Length > 0) {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                } catch (UnauthorizedAccessException) { } catch (System.Security.SecurityException) { }
                return false;
            }
        }

        /// <summary>
        /// The seat license key of the installation (the registry value that IsILNumericsInstalled
        /// tests for); empty if none is stored
        /// </summary>
        internal static string GetSeatLicenseKey() {
            return GetInstallationValue("LicenseKey");
        }

        /// <summary>
        /// The email address the installation was licensed to; empty if none is stored
        /// </summary>
        internal static string GetLicenseEmail() {
            return GetInstallationValue("LicenseEmail");
        }

        private static string GetInstallationValue(string name) {
            // A missing key or a missing value both give an empty string, never null.
            using (RegistryKey drvKey = Registry.CurrentUser?.OpenSubKey(DefaultRegLicKeyLocationBase)) {
                object regValue = drvKey?.GetValue(name);
                return regValue?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Attempt to retrieve embedded licenses for the given assembly
        /// Throws exceptions on failures. 
        /// </summary>
        /// <param name="assembly">containing embedded licenses</param>
        /// <param name="licenses">Output: the list of licenses found, or null</param>
        /// <returns>true, if licenses were found / loaded. False otherwise.</returns>
        private static bool GetLicensesFromAssembly(Assembly assembly, out IEnumerable<ILAsmRuntimeLicense> licenses) {
            try {
                // Note: resource names are case *sensitive* (!)
                // do a bulk of fuzzy lookups to get it right:
                var licName = LicenseManager.ILNumericsLicenseResourceName.ToLower();
                var l1s = assembly.GetManifestResourceNames();
                // Lookup order is a single case-insensitive exact match, then a single name ending
                // in the resource name (as with namespaced resources), then the first name
                // containing it.
                IEnumerable<string> l1 = l1s.Where(rn => rn.ToLower().Equals(licName));
                if (l1.Count() == 1) {
                    licName = l1.First();
                } else {
                    l1 = l1s.Where(rn => rn.ToLower().EndsWith(licName));
                    if (l1.Count() == 1) {
                        licName = l1.First();
                    } else {
                        licName = l1s.FirstOrDefault(rn => rn.ToLower().Contains(licName));
                    }
                }
                using (var stream = assembly.GetManifestResourceStream(licName)) { 
                    if (stream != null) {
                        // The binder is set before Deserialize, so a resource containing any other
                        // type fails before an object of that type is created.
                        var f = new BinaryFormatter { Binder = new LicenseResourceBinder() };
                        var fromStream = f.Deserialize(stream);
                        // The expected layout is a two-element object array holding a string and a
                        // Hashtable. Only the Hashtable values are read, and each is parsed from
                        // its string form against this assembly.
                        if (fromStream is object[] && ((object[])fromStream).Length == 2 &&
                            ((object[])fromStream)[0] is string &&
                            ((object[])fromStream)[1] is Hashtable) {

                            var licsStore = ((object[])fromStream)[1] as Hashtable;
                            var licList = new List<ILAsmRuntimeLicense>();
                            // Assigned before the loop, so when no entry parses the method returns
                            // false with an empty list rather than null.
                            licenses = licList;
                            foreach (var lic in licsStore.Values) {
                                var l = ILLicense.Create<ILAsmRuntimeLicense>(lic.ToString(), assembly);
                                if (l != null) {
                                    licList.Add(l);
                                }
                            }
                            return licList.Count > 0;
                        }
                    }
                }
                // no licenses found
                licenses = null;
                return false;
            } catch (Exception e) {
                // Every failure, including a type rejected by the binder, surfaces as a
                // LicenseException that keeps the cause as its inner exception.
                throw new LicenseException(null, null,
                        "Error retrieving embedded licenses from assembly resources. Assembly: " + assembly.ToString(), e);
            }
        }

        /// <summary>
        /// Restricts the types read from an embedded license resource to those used by license containers
        /// </summary>
        private sealed class LicenseResourceBinder : SerializationBinder {
            /// <summary>
            /// These are the types that a Hashtable of strings inside an object array needs,
            /// including the comparers a Hashtable may carry.
            /// </summary>
            private static readonly HashSet<string> s_allowedTypes = new HashSet<string> {
                "System.String",
                "System.Object[]",
                "System.Collections.Hashtable",
                "System.Collections.Comparer",
                "System.Collections.CaseInsensitiveComparer",
                "System.Collections.CaseInsensitiveHashCodeProvider",
                "System.OrdinalComparer",
                "System.CultureAwareComparer",
                "System.Globalization.CompareInfo"
            };

            public override Type BindToType(string assemblyName, string typeName) {
                // Returning null lets the formatter resolve the type itself. Only the listed types
                // from mscorlib get that far; any other type aborts deserialization with a
                // SerializationException.
                if (assemblyName != null && assemblyName.StartsWith("mscorlib") && s_allowedTypes.Contains(typeName))
                    return null;
                throw new SerializationException("Unexpected type in license resource: " + typeName);
            }
        }

        /// <summary>
        /// Attempt to retrieve a string describing the current OS version
        /// from the registry
        /// </summary>
        /// <returns>A string containing the OS version retrieved. If no registry
        /// entry can be accessed, a string.Empty is returned
        /// </returns>
        private static string GetOSVerionsString() {

            using (RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine?.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion")) {
                if (regKey != null) {
                    object val = regKey.GetValue("CurrentVersion");
                    if (val != null) {
                        return val.ToString();
                    }
                    // This fallback applies when CurrentVersion is absent. It returns the first
                    // non-null value in name order, so the result stays the same between calls.
                    var sortedKeys = regKey.GetValueNames().OrderBy(o => o.ToString());
                    foreach (string key in sortedKeys) {
                        var val2 = regKey.GetValue(key);
                        if (val2 != null)
                            return val2.ToString();
                    }
                }
            }
            // Empty when the key is missing; the machine hash then depends only on the other
            // inputs.
            return string.Empty;
        }

        /// <summary>
        /// Fetch all license strings from the user registry
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<string> GetLicensesStringsFromRegistry(string root) {
            try {
                List<string> codes = new List<string>();
                // Each value of the key is one license code, whatever its name, and null values
                // are skipped. Access and IO errors return null instead of an empty list.
                using (RegistryKey regKey = Registry.CurrentUser?.OpenSubKey(root)) {
                    if (regKey != null) {
                        var keys = regKey.GetValueNames();
                        foreach (string key in keys) {
                            object val = regKey.GetValue(key);
                            if (!object.Equals(val, null)) {
                                codes.Add(val.ToString());
                            }
                        }
                    }
                }
                return codes;
            } catch (System.Security.SecurityException) {
                return null;
            } catch (UnauthorizedAccessException) { return null; } catch (System.IO.IOException) { return null; }
        }

        /// <summary>
        /// Set licenses provided to the license management registry root
        /// </summary>
        /// <param name="licenseKeysB64"></param>
        /// <param name="reg_root"></param>
        internal static void SetLicenses(string licenseKeysB64, string regRoot = DefaultRegLicKeyLocationShared) {
            if (licenseKeysB64 == null)
                throw new ArgumentNullException("licenseKeysB64");
            licenseKeysB64 = licenseKeysB64.Trim();
            // After trimming, an XML prolog selects the XML format. Each License element needs a
            // GUID attribute and a Base64 body of UTF-16 text, and the GUID becomes the registry
            // value name.
            if (licenseKeysB64.StartsWith("<?xml")) {
                var licensesDoc = new System.Xml.XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched.
                licensesDoc.XmlResolver = null;
                licensesDoc.LoadXml(licenseKeysB64);
                var keys = from n in licensesDoc.SelectNodes("//License").Cast<System.Xml.XmlNode>()
                           select Tuple.Create(Guid.Parse(n.Attributes["GUID"].Value), Encoding.Unicode.GetString(Convert.FromBase64String(n.InnerText)));
                SetLicenses(keys, regRoot);
            } else {

                string[] sep = { ILLicense.s_sep };
                // Otherwise the input is a list of Base64 UTF-16 codes joined by ILLicense.s_sep.
                // Empty pieces from doubled or trailing separators are ignored.
                string[] keysB64 = licenseKeysB64.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                var keys = keysB64.Select(k => Encoding.Unicode.GetString(Convert.FromBase64String(k)));
                SetLicenses(keys, regRoot);
            }
        }

        /// <summary>
        /// Set licenses provided to the license management registry root
        /// </summary>
        /// <param name="licenseKeysB64"></param>
        /// <param name="reg_root"></param>
        internal static void SetLicenses(IEnumerable<string> licenseKeys, string regRoot = DefaultRegLicKeyLocationShared) {

            // first: try to fetch all registerd licenses
            var allRegistered = LicenseManager.GetLicenses<ILRegRuntimeLicense>().Concat(LicenseManager.GetLicenses<ILDevelopmentLicense>());

            IEnumerable<string> all = null;
            try {
                // open or create key 
                using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(regRoot,
                        RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    // GetValueNames returns a snapshot array taken before writing, so the fresh
                    // names are not deleted below. The net effect replaces the whole stored set,
                    // and an empty input clears it.
                    all = regkey.GetValueNames();
                    // Write new values
                    foreach (string churl in licenseKeys) {
                        // Each code gets a new random name, so the same code passed twice is
                        // stored twice.
                        Guid guid = Guid.NewGuid();
                        regkey.SetValue(guid.ToString(), churl);
                    }
                    // Clear old values
                    foreach (string churl in all)
                        regkey.DeleteValue(churl);
                }
            } catch (System.Security.SecurityException e) {
                Trace.WriteLine("License Management: Error storing licenses. Read details below.");
                Trace.WriteLine(e);
            } catch (IOException e) {
                Trace.WriteLine("License Management: Error storing licenses. Read details below.");
                Trace.WriteLine(e);
            }
        }

        internal static void SetLicenses(IEnumerable<Tuple<Guid, string>> licenseKeys, string regRoot = DefaultRegLicKeyLocationShared) {

            // first: try to fetch all registerd licenses
            var allRegistered = LicenseManager.GetLicenses<ILRegRuntimeLicense>().Concat(LicenseManager.GetLicenses<ILDevelopmentLicense>());

            IEnumerable<string> all = null;
            try {
                // open or create key 
                using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(regRoot,
                        RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    all = regkey.GetValueNames().ToList(); // we create a copy of the key names here, due to change after SetValue calls
                    // Update/Write Values
                    foreach (var kv in licenseKeys) {
                        // Writing under the given GUID overwrites an existing value of that name
                        // in place. A repeated GUID keeps its last code.
                        regkey.SetValue(kv.Item1.ToString(), kv.Item2);
                    }
                    // Clear old values
                    all = all.Except(licenseKeys.Select(lk => lk.Item1.ToString()));
                    foreach (string s in all)
                        regkey.DeleteValue(s);
                }
            } catch (System.Security.SecurityException e) {
                Trace.WriteLine("License Management: Error storing licenses. Read details below.");
                Trace.WriteLine(e);
            } catch (IOException e) {
                Trace.WriteLine("License Management: Error storing licenses. Read details below.");
                Trace.WriteLine(e);
            }
        }
    }
}
