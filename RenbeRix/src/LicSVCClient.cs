using RenbeRix;
using System;
using System.Linq;
using System.Net;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace RenbeRix
{
    /// <summary>
    /// Accesses the RenbeRix web service via  REST mechanism.
    /// </summary>
    /// <remarks>
    /// This class handles the complete communication with the WS; creation of HTTP requests, sending, parsing of the response, data handling, error handling. <br />
    /// For online licensing no interaction is needed with this class.
    /// </remarks>
    internal class LicSVCClient
    {
        /// <summary>
        /// If true, downloaded licenses will get installed immediately
        /// </summary>
        internal bool DoInstall = true;

        /// <summary>
        /// Downloads an array of licenses from the License server using the provided GUID and email address.
        /// </summary>
        /// <remarks>
        /// The function returs immediately after the request has been issued. There is no way to find out whether there was any error.
        /// </remarks>
        /// <param name="responseCallback">A delegate to a method to be called
        /// when license array has been succesfully downloaded.</param>
        /// <param name="guid">
        /// The GUID which serves as the primary license identifier on the
        ///     ILNumerics server.</param>
        /// <param name="email">
        /// The user's email adress associated with the license.
        ///     This value is usually set to string.Empty or null since the
        ///     software can not figure out what these values are and asks for
        ///     the user to retype them.</param>       
        /// <param name="uri">The license server address.</param>
        /// <param name="userAgent">User name of the current user. User domain is optional.</param>
        /// <param name="machineKey">A unique 64bit value identifying the machine.</param>
        internal void BeginDownloadLicenses(Action<LicensingSVCResponse> responseCallback, Guid guid, String email, Uri uri = null, String userAgent = null, string machineKey = null)
        {
            // the user agent string: Windows Visual Studio extension: VS
            if (string.IsNullOrEmpty(userAgent)) { 
                // Without a caller-supplied agent, the request is identified by this assembly's
                // version and the OS version string, so the server sees which client build is
                // asking.
                userAgent = "ILNumerics_Ultimate_VS_LicSVC" + typeof(LicSVCClient).Assembly.GetName().Version.ToString() +
                    " Windows/" + Environment.OSVersion.ToString() + " VS/??";
            }
            // An empty or null key falls back to the hash of the current machine, so a caller
            // never has to compute it.
            if (string.IsNullOrEmpty(machineKey))
                machineKey = ILLicenseProvider.GetMachineHash();
            if (uri == null)
                uri = new Uri(LicenseManager.LicenseDefaultWebSVCUri);
            // prepare URI: format the license request
            UriBuilder uriBuilder = new UriBuilder(uri);
            uriBuilder.Query = string.Format("guid={0}&email={1}&machinekey={2}&data={3}", guid.ToString(), Uri.EscapeDataString(email ?? String.Empty), Uri.EscapeDataString(machineKey), Uri.EscapeDataString(Environment.UserDomainName + "\\" + Environment.UserName));
            uri = uriBuilder.Uri;

            try
            {
                // WebRequest.Create returns the non-HTTP request type for other schemes, so the
                // cast may give null, in which case nothing is sent and the callback is never
                // invoked.
                HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
                if (request == null) return;
                request.AllowAutoRedirect = true;
                // set user agent
                request.UserAgent = userAgent;

                // The request travels with the callback as async state because OnResponse needs
                // the request to call EndGetResponse, and it also needs the caller's delegate.
                request.BeginGetResponse(new AsyncCallback(OnResponse), Tuple.Create(request, responseCallback)); // safe state
            }
            catch (NotSupportedException)
            {
                // this method should never fail: It is supposed to run without glitches in order to allow the offline retry mechanism
            }
        }

        /// <summary>
        /// Handles the response of the licensing web service and reports the result to the callback stored in the async state.
        /// </summary>
        /// <param name="ar">The async result of the request.</param>
        internal void OnResponse(IAsyncResult ar)
        {
            // Only a state of the exact tuple type built in BeginDownloadLicenses is processed;
            // anything else ends without invoking any callback.
            if (ar == null || !(ar.AsyncState is Tuple<HttpWebRequest, Action<LicensingSVCResponse>>)) return;
            Tuple<HttpWebRequest, Action<LicensingSVCResponse>> tuple = ar.AsyncState as Tuple<HttpWebRequest, Action<LicensingSVCResponse>>;
            Action<LicensingSVCResponse> responseCallback2 = tuple.Item2;
            LicensingSVCResponse response = new LicensingSVCResponse();
            var currentRequest = tuple.Item1;
            // The request's ContentLength above short.MaxValue (32767) makes this return silently,
            // again without reporting to the caller.
            if (currentRequest == null || (currentRequest.ContentLength > short.MaxValue)) return; // should never happen.. better safe than sorry
            try
            {
                var wresp = currentRequest.EndGetResponse(ar);
                String content;
                using (var stream = wresp.GetResponseStream())
                using (var streamReader = new StreamReader(stream))
                    content = streamReader.ReadToEnd();
                response.Content = content;
                // A null, empty or whitespace-only body is reported as "no licenses" rather than
                // as an error, so the else branch only ever sees non-blank content.
                if (string.IsNullOrWhiteSpace(content))
                {
                    response.Message = "No licenses found. Contact sales@vendor.example in order to purchase ILNumerics products.";
                    response.IsSuccess = false;
                }
                else if (!string.IsNullOrEmpty(content))
                { // check for web service XML error messages
                    // Parsing and installing may throw; only InvalidOperationException and
                    // ArgumentException get the install-failure message, while others, such as
                    // XmlException from malformed XML, reach the general handler below.
                    try {
                        string msg = "";
                        if (isError(content, ref msg))
                        {
                            response.Message = msg;
                            response.IsSuccess = false;
                        }
                        else
                        {
                            // Licenses are written to the registry only after isError has accepted
                            // the content, so rejected replies never touch the registry.
                            if (DoInstall)
                                ILLicenseProvider.SetLicenses(content, "Software\\ILNumerics\\ILNumerics_Ultimate_VS\\Licenses\\");
                            response.Message = string.Empty;
                            response.IsSuccess = true;
                        }
                    }
                    catch (InvalidOperationException) {
                        response.Message = "Failure installing licenses. Please try again! If the problem remains contact: support@vendor.example";
                        response.IsSuccess = false;
                    }
                    catch (System.ArgumentException) {
                        response.Message = "Failure installing licenses. Please try again! If the problem remains contact: support@vendor.example";
                        response.IsSuccess = false;
                    }
                }
            }
            catch (WebException ex)
            {
                // The event log entry is written before the message is chosen. A failure to write
                // it (no event log on this platform) is swallowed, so the callback is still reached.
                try
                {
                    using (EventLog eventLog = new EventLog("Application"))
                    {
                        eventLog.Source = "Application";
                        eventLog.WriteEntry("RenbeRix SVC - Failure: " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error, 101, 1);
                    }
                }
                catch (Exception) { }

                // A 404 is worded as the server being temporarily down; every other web failure
                // points the user at firewall settings.
                if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response is HttpWebResponse &&
                    (ex.Response as HttpWebResponse).StatusCode == System.Net.HttpStatusCode.NotFound)
                    response.Message = "The RenbeRix server might be temporarily unavailable. Please try again later! If the problem remains consider using offline activation or ask us for help: support@vendor.example";
                else
                    response.Message = "There was an error communicating with the RenbeRix server. Make sure your firewall is configured to allow outgoing connections from this computer. If the problem remains consider using offline activation or ask us for help: support@vendor.example";
            }
            catch (Exception ex)
            {
                try
                {
                    using (EventLog eventLog = new EventLog("Application"))
                    {
                        eventLog.Source = "Application";
                        eventLog.WriteEntry("RenbeRix SVC - Failure: " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error, 101, 1);
                    }
                }
                catch (Exception) { }
                response.Message = "There was an error downloading the licenses from the RenbeRix server. If the problem remains consider using offline activation or ask us for help: support@vendor.example";
            }

            // In every path that gets this far, IsSuccess stays false unless installation
            // completed, because it defaults to false.
            if (responseCallback2 != null)
                responseCallback2(response);
        }

        /// <summary>
        /// Test if the content is a valid XML document an contains no error messages.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool isError(string content, ref string msg) {
            // Content not starting with an XML declaration (after trimming) counts as an error
            // before any parsing is attempted.
            if (!content.Trim().StartsWith("<?xml")) {
                msg = "A valid set of licenses could not get retrieved. Please try again! Please contact support@vendor.example in case that this error remains.";
                return true;
            }
            XmlDocument xDocContent = new XmlDocument();
            xDocContent.LoadXml(content);
            // Every ActivationResponse/Error element found anywhere in the document becomes one
            // line of the message; if there are none, the content is treated as valid licenses.
            String[] errors = xDocContent.SelectNodes("//ActivationResponse/Error").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
            if (errors != null && errors.Length > 0) {
                msg = string.Join(Environment.NewLine, errors);
                return true;
            }
            return false;
        }
    }
}
