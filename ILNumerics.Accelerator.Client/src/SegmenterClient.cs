using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.WCF;
using ILNumerics.Core;
using ILNumerics.Core.Platforms;
using RenbeRix;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Xml;

namespace ILNumerics.Accelerator.Client {
    /// <summary>
    /// Client which represents a connection with 
    /// a segmenter service instance.
    /// </summary>
    public class SegmenterClient : ISegmentCreationService {

        private const bool allowLocalServiceFallback = true;

        private const string AcceleratorCoreDll = "ILNumerics.Accelerator.Core.dll";

        /// <summary>
        /// Session id generated on a per Client base. 
        /// </summary>
        private string SessionID { get; set; }

        private static ISegmentCreationService localFallbackService = null;

        /// <summary>
        /// Service implementation instance which is used
        /// to compile segments if no internet connection 
        /// is available or otherwise at will. This instance
        /// lazyly links a local (on-machine) library assembly
        /// file. 
        /// </summary>
        private static ISegmentCreationService LocalFallBackService {
            // The service is loaded lazily and cached in a static field shared by all clients. A
            // failed probe leaves it null, so every access probes the disk again.
            get {
                if (localFallbackService == null)
                    LoadSegmenterServiceFromFile(null, out localFallbackService);

                return localFallbackService;
            }
        }

        private Uri Uri;

        private string Version;

        public Uri LocalFallbackURI { get; set; }

        private Uri LocalFallbackUri;

        private string LocalFallbackVersion;

        private static int failedConnectionCount = 0; 

        private DateTime? lastConnectionFailure = DateTime.MinValue;
 

        /// <summary>
        /// Intializes a new segmenter client connecting to a specific 
        /// service URL. 
        /// If not specified, the netstandard build of ILNumerics.Accelerator
        /// assumes the main server is reached on investigation over the net. 
        /// 
        /// Specify a file URI of a local service assembly to work off-line! 
        /// </summary>
        public SegmenterClient(Uri serviceUri = null, string session = null) {
            if (serviceUri == null) {
                // default is service to reverse proxy
                Uri = new Uri("https://ilnumerics.net/ilac/api");
                Trace.WriteLine("ILNumerics Accelerator: using segmenter service at: " + Uri.AbsoluteUri + ".");
            } else if (serviceUri.IsFile) {
                // local service assembly
                if (SegmenterClient.LoadSegmenterServiceFromFile(serviceUri.LocalPath, out SegmenterClient.localFallbackService))
                    Uri = null;
                else
                    Trace.WriteLine("ILNumerics Accelerator: failure loading segmenter service from local file at: '" + serviceUri.LocalPath + "'."); 
                
            } else {
                // custom API URI
                Uri = serviceUri;
                Trace.WriteLine("ILNumerics Accelerator: using segmenter service from specified URI: '" + Uri.AbsoluteUri + "'.");
            }
            // A caller-provided session id is kept; otherwise each client gets its own GUID, which
            // is copied into inputs that lack one.
            SessionID = session ?? Guid.NewGuid().ToString();
        }


        /// <summary>
        /// Request generation of a segment dll from the service connected to this client instance. 
        /// </summary>
        /// <param name="input">Specifies output parameters. Segment writer expects this to be non-null. </param>
        /// <returns>Returned segments indicate wether a failure occured. Use IsError() and GetErrorMessage() 
        /// methods to check for errors. </returns>
        /// <exception cref="ArgumentNullException">If input is null</exception>
        public SegmentWriterResult GenerateSegmentCSharp(SegmentWriterInput input) {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // Only empty fields are filled in, so values the caller sets are sent unchanged. The
            // input object is modified in place.
            if (String.IsNullOrEmpty(input.LicenseKey))
                input.LicenseKey = RenbeRix.LicenseManager.GetSeatLicenseKey();
            if (String.IsNullOrEmpty(input.MachineKey))
                input.MachineKey = RenbeRix.LicenseManager.GetMachineHash();
            if (String.IsNullOrEmpty(input.VersionILNumerics))
                input.VersionILNumerics = FileVersionInfo.GetVersionInfo(typeof(SegmenterClient).Assembly.Location).FileVersion;
            if (String.IsNullOrEmpty(input.VersionAPI))
                input.VersionAPI = FileVersionInfo.GetVersionInfo(typeof(SegmenterClient).Assembly.Location).FileVersion;
            if (String.IsNullOrEmpty(input.SessionID))
                input.SessionID = SessionID;
            if (String.IsNullOrEmpty(input.TFM))
                input.TFM = "NET461";

            // A non-evaluation development license for ILNumerics.ILMath bypasses the remote
            // service completely, even when Uri is null.
            var developersLic = RenbeRix.LicenseManager.GetLicenses<ILDevelopmentLicense>("Software\\ILNumerics\\ILNumerics_Ultimate_VS\\Licenses\\", false)
                        .Where(l => l.TargetTypeName == "ILNumerics.ILMath" && !l.IsEvaluation)
                        .FirstOrDefault();
            if (developersLic != null) {
                // no need to use the remote service if we have a good develpment license
                return SegmentFromLocalFallback(input);
            }

            if (Uri == null)
                throw new InvalidOperationException("Unable to find acceleration service.");

            // remote service comm. 
            try {
                // ping the server
                var pr = new Ping().Send(Uri.Host, 1000);
                if (pr == null || pr.Status != IPStatus.Success)
                    throw new HttpRequestException();
                // request segment
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler)) {
                    // request data. 
                    // creat request object and serialize
                    using (var stream = new MemoryStream()) {
                        // UTF-8 without a byte order mark: the body must start with the XML itself.
                        using (XmlWriter xwr = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) })) {
                            input.ToXml(xwr);
                            xwr.Flush();

                            
                            // The XML is decoded as UTF-8 from the stream bytes; the writer was
                            // flushed first so that the buffer is complete.
                            StringContent content = new StringContent(Encoding.UTF8.GetString(stream.ToArray()),
                                Encoding.UTF8);
                            // POST
                            HttpResponseMessage postResult;
                            try {
                                postResult = client.PostAsync(Uri, content).Result;
                            } catch (AggregateException exc) {
                                // Blocking on Result wraps failures in AggregateException.
                                // Rethrowing the flattened exception keeps it out of the
                                // HttpRequestException handler, so only HTTP and ping failures
                                // fall back locally.
                                throw exc.Flatten();
                            }
                            postResult.EnsureSuccessStatusCode();
                            string prs = postResult.Content.ReadAsStringAsync().Result;
                            // The service signals failure with an empty body or text starting with
                            // "ERROR" (any case). This is turned into HttpRequestException, so
                            // compile errors also trigger the local fallback.
                            if (string.IsNullOrEmpty(prs) || prs.ToUpper().StartsWith("ERROR")) {
                                Trace.WriteLine("ILNumerics Accelerator: compiler error: " + prs + ".");

                                throw new HttpRequestException(prs);
                            }
                            XmlReader reader = XmlReader.Create(new StringReader(prs));

                            var result = SegmentWriterResult.FromXml(reader);
                            result.ServiceUri = Uri.ToString();
                            return result;
                        }
                    }
                }
            } catch (HttpRequestException exc) {
                // switch to local compiler mode
                ++failedConnectionCount;
                lastConnectionFailure = DateTime.Now;
                // Reading LocalFallBackService may load the assembly here and may throw, which
                // replaces the original HTTP exception.
                if (LocalFallBackService != null) {
                    Trace.WriteLine("Failure connecting to ILNumerics Accelerator Segmenter API at: " + Uri.ToString() + ": " + exc.Message + "." );
                    Trace.WriteLine("Falling back to local service via assembly at: " + LocalFallBackService.GetType().Assembly.Location);
                    return SegmentFromLocalFallback(input); 
                } else {
                    throw;
                }
            }
        }


        /// <summary>
        /// Takes the name of some function, method, class or local variable name 
        /// and converts it into a valid acceleration segment ID. 
        /// </summary>
        public static string MakeIdentifier(string assemblyName) {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(assemblyName))
                return assemblyName;

            var sb = new StringBuilder();
            foreach(var c in assemblyName) {
                // Each character that is not a letter, digit or underscore becomes '_', so
                // "my.func" becomes "my_func"; different names can map to the same ID.
                if (Char.IsLetterOrDigit(c) || c == '_')
                    sb.Append(c);
                else
                    sb.Append('_');
            }

            var tmp = sb.ToString();
            // Never true for non-empty input, since every character yields exactly one output
            // character.
            if (tmp.Length == 0)
                return "";

            // A leading letter gets an extra underscore, while a leading digit or underscore does
            // not: "abc" gives "@_abc" and "1x" gives "@1x".
            if (Char.IsLetter(tmp[0]))
                tmp = "_" + tmp;

            return "@" + tmp; 
        }


        /// <summary>
        /// Checks and corrects missing/ empty fields and use them to invoke local service to 
        /// generate a segment requested via input
        /// </summary>
        private SegmentWriterResult SegmentFromLocalFallback(SegmentWriterInput input) {
            // check configuration
            if (LocalFallbackURI == null || String.IsNullOrEmpty(LocalFallbackVersion)) {
                // Location and version are read once per client from the loaded fallback assembly.
                // If the version stays empty, the lookup repeats on every call.
                var assm = LocalFallBackService.GetType().Assembly;
                LocalFallbackURI = new Uri(assm.Location);
                LocalFallbackVersion = FileVersionInfo.GetVersionInfo(assm.Location).FileVersion;
                if (LocalFallbackURI == null || String.IsNullOrEmpty(LocalFallbackVersion)) {
                    Trace.WriteLine("Error requesting info for local fallback service. Either the location or the version is not known.");
                }
            }
            // The input and the result are both stamped with the local assembly's location and
            // version, so callers can tell locally generated segments from remote ones.
            input.ServiceUri = LocalFallbackURI.ToString();
            input.VersionAPI = LocalFallbackVersion;
            var local = LocalFallBackService.GenerateSegmentCSharp(input);
            local.VersionAPI = LocalFallbackVersion;
            local.ServiceUri = LocalFallbackURI.ToString();
            return local;
        }


        private static bool LoadSegmenterServiceFromFile(string path, out ISegmentCreationService service) {
            string localSearchPath = path;
            if (path == null) {
                // search for dll in directory of the executable
                path = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
                path = Path.Combine(path, AcceleratorCoreDll);
            }

            // Reached when no path was given and the executable's directory has no core dll, or
            // when a given path does not exist. Walks up from the current directory to the first
            // ancestor holding ILNumerics.Accelerator.Core/src, then keeps only netstandard2.1
            // builds below a src/bin folder and picks the one with the latest creation time.
            if (String.IsNullOrEmpty(path) || !File.Exists(path)) {
                // search in common locations: bins of VS solutions, VS extensions
                var root = new DirectoryInfo(Environment.CurrentDirectory);
                while(root != null) {
                    if (Directory.Exists(Path.Combine(root.FullName, "ILNumerics.Accelerator.Core/src"))) {
                        root = new DirectoryInfo(Path.Combine(root.FullName, "ILNumerics.Accelerator.Core/src"));
                        break;
                    } 
                    root = root.Parent;
                }
                // No such ancestor exists, so loading fails quietly and the caller sees a null
                // service instead of an exception.
                if (root == null) {
                    service = null;
                    return false;
                } else {
                    var posibilities = Directory.GetFiles(root.FullName, AcceleratorCoreDll, SearchOption.AllDirectories).ToList();
                    posibilities = posibilities.Where(p => p.EndsWith(Path.Combine("netstandard2.1", AcceleratorCoreDll)) && p.Contains(Path.Combine("src", "bin"))).ToList();
                    if (posibilities.Count == 0) {
                        service = null; 
                        return false; 
                    }
                    path = posibilities.OrderBy(f => new FileInfo(f).CreationTime).Last();
                }
            }
            // A file that is missing or fails to load throws FileNotFoundException rather than
            // returning false. The getter of LocalFallBackService can therefore throw during
            // fallback, and the constructor does not catch it for file URIs.
            if (File.Exists(path)) {
                // try to load assembly from specified location
                try {
                    Assembly asm = Assembly.LoadFrom(path);
                    // First() throws when no type implements the interface, so the null check
                    // below is never reached for that case; the catch turns it into
                    // FileNotFoundException.
                    var serviceType = asm.GetTypes().First(t => t.GetInterface(nameof(ISegmentCreationService)) != null);
                    if (serviceType != null) {
                        service = Activator.CreateInstance(serviceType) as ISegmentCreationService;
                        return true;
                    }
                } catch (Exception exc) {
                    Trace.WriteLine("Probing local segmenter service. Failed: " + path + ". Error: " + exc.Message + ".");
                    // The message reports localSearchPath, the path the caller passed in. It is
                    // null when the default location was probed, while the probed path is only
                    // traced.
                    throw new FileNotFoundException("Failed to load accelerator service from path: '" + localSearchPath + "'.", exc);
                }
            } else {
                Trace.WriteLine("Probing local segmenter service. Not found: " + path + ".");
                throw new FileNotFoundException("Failed to load accelerator service from path: '" + localSearchPath + "'.");
            }
            service = null;
            return false;
        }
    }
}
