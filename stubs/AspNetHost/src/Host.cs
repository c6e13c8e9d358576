// Stand-in for the xsp4 web server: AspNetHost.exe port [folder] serves the ASP.NET application in the folder (its bin/ holds this program) at http://localhost:port/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    public class Host : MarshalByRefObject
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string root = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            host.Listen(port);
            Console.WriteLine("Listening on http://localhost:{0}/", port);
            // Main never returns here, unlike xsp4, which by default stops when Return is pressed;
            // this host runs until its process ends.
            Thread.Sleep(Timeout.Infinite);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Runs in the application's domain: each request is handed to ASP.NET.</summary>
        public void Listen(int port)
        {
            var listener = new HttpListener();
            // Only requests to localhost are answered, whereas xsp4 by default listens on every
            // address.
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new Request(context)));
                }
            }) { IsBackground = true }.Start();
        }
    }

    internal class Request : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;

        public Request(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            using (var stream = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
        }

        public override string GetHttpVerbName() { return context.Request.HttpMethod; }

        public override string GetKnownRequestHeader(int index) { return context.Request.Headers[GetKnownRequestHeaderName(index)]; }

        public override string GetUnknownRequestHeader(string name) { return context.Request.Headers[name]; }

        public override string[][] GetUnknownRequestHeaders()
        {
            return context.Request.Headers.AllKeys.Where(k => GetKnownRequestHeaderIndex(k) < 0).Select(k => new[] { k, context.Request.Headers[k] }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }

        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Content-Length") context.Response.ContentLength64 = long.Parse(value);
            else if (name != "Transfer-Encoding" && name != "Connection") context.Response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) { context.Response.OutputStream.Write(data, 0, length); }

        public override void FlushResponse(bool finalFlush) { context.Response.OutputStream.Flush(); }

        public override void EndOfRequest() { context.Response.Close(); }
    }
}
