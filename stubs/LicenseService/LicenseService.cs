// Stand-in for the licence web service that RenbeRix's LicSVCClient asks for licences (an HTTP GET
// with the query guid, email, machinekey, data), a server that can't be had here. It listens on
// 127.0.0.1 on a free port and refuses every request: it answers with the error document that
// the client parses, <ActivationResponse><Error>...</Error></ActivationResponse>. It grants nothing.
using System;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace LicenseService
{
    public sealed class LicenseServiceHost : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>The address to hand to the client (its uri argument).</summary>
        public Uri Uri { get; }

        /// <summary>Starts serving on a free port of 127.0.0.1.</summary>
        public LicenseServiceHost()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Uri = new Uri("http://127.0.0.1:" + port + "/licsvc/");
            m_listener.Prefixes.Add(Uri.ToString());
            m_listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_listener.GetContextAsync(); }
                catch (Exception) { return; } // stopped
                string guid = context.Request.QueryString["guid"];
                string reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ActivationResponse><Error>"
                    + SecurityElement.Escape("No license is granted for '" + guid + "'.")
                    + "</Error></ActivationResponse>";
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
