// Stand-in for xsp4 (Mono's ASP.NET server): Debian's mono-xsp4 4.2 does not start on Mono 6.8 (its Server and
// XSPWebSource classes need Mono.Security's old TLS types, which Mono 6.8 no longer has). This host serves one
// ASP.NET application folder over HTTP on 127.0.0.1 through Mono's own System.Web runtime (HttpRuntime), the way
// xsp4 does: an HttpListener in the application's domain hands each request to HttpRuntime.ProcessRequest.
// Usage: mono WebHost.exe SITE_FOLDER PORT   (it copies itself into SITE_FOLDER/bin, where the application's
// domain loads it from, then serves http://127.0.0.1:PORT/ until stopped)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: WebHost.exe SITE_FOLDER PORT");
                return 2;
            }
            string root = Path.GetFullPath(args[0]);
            int port = int.Parse(args[1]);
            string self = typeof(Program).Assembly.Location;
            string copy = Path.Combine(root, "bin", Path.GetFileName(self));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(self))
                File.Copy(self, copy, true);
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            host.Listen(port);
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/ (" + root + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    public class Host : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Listen(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Serve(HttpListenerContext context)
        {
            try
            {
                HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch { }
            }
        }
    }

    internal class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        private readonly MemoryStream output = new MemoryStream();
        private int status = 200;
        private string statusDescription = "OK";

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), QueryOf(context), new StringWriter())
        {
            this.context = context;
            using (var buffer = new MemoryStream())
            {
                if (context.Request.HasEntityBody)
                    context.Request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
        }

        private static string QueryOf(HttpListenerContext context)
        {
            string query = context.Request.Url.Query;
            return query.Length > 0 ? query.Substring(1) : string.Empty;
        }

        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + context.Request.ProtocolVersion; }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var headers = new List<string[]>();
            foreach (string name in context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                    headers.Add(new[] { name, context.Request.Headers[name] });
            }
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
        public override int ReadEntityBody(byte[] buffer, int offset, int size) { return 0; }

        public override void SendStatus(int statusCode, string description)
        {
            status = statusCode;
            statusDescription = description;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            responseHeaders[GetKnownResponseHeaderName(index)] = value;
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            responseHeaders[name] = value;
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length];
                int read = file.Read(buffer, 0, buffer.Length);
                output.Write(buffer, 0, read);
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.StatusDescription = statusDescription;
            foreach (var header in responseHeaders)
            {
                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = header.Value;
                else
                    response.Headers[header.Key] = header.Value;
            }
            response.ContentLength64 = output.Length;
            output.Position = 0;
            output.CopyTo(response.OutputStream);
            response.Close();
        }
    }
}
