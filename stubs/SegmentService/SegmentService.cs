// Stand-in for the segment creation service that the accelerator client (SegmenterClient) posts
// segments to; its real host is a server that can't be had here. It serves HTTP on 127.0.0.1 (the port
// given on the command line, or a free one), reads each request body as the client sends it (the XML of a
// SegmentWriterInput), hands it to 003's SegmentWriterService and answers with the result's XML.
// Start: dotnet run --project stubs/SegmentService -- <port>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Service;
using ILNumerics.Accelerator.WCF;

namespace SegmentService
{
    public sealed class SegmentServiceHost : IDisposable
    {
        readonly HttpListener m_listener = new HttpListener();
        readonly ISegmentCreationService m_service;

        /// <summary>The address to hand to the client.</summary>
        public Uri Uri { get; }

        /// <summary>Starts serving on 127.0.0.1:<paramref name="port"/> (0: a free port).</summary>
        public SegmentServiceHost(int port = 0, ISegmentCreationService service = null)
        {
            m_service = service ?? new SegmentWriterService();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Uri = new Uri("http://127.0.0.1:" + port + "/ilac/api/");
            m_listener.Prefixes.Add(Uri.ToString());
            m_listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_listener.GetContextAsync(); }
                catch (Exception) { return; } // stopped
                string answer;
                try
                {
                    string body = await new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
                    var input = SegmentWriterInput.Deserialize(body.TrimStart('\uFEFF'));
                    answer = input == null ? "ERROR: the request holds no segment" : m_service.GenerateSegmentCSharp(input).Serialize();
                }
                catch (Exception e)
                {
                    answer = "ERROR: " + e.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        public void Dispose() => m_listener.Close();

        public static void Main(string[] args)
        {
            using var host = new SegmentServiceHost(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("segment service listening at " + host.Uri + " (Ctrl+C stops it)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
