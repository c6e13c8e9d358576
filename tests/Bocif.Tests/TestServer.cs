using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using LanvoTo.Bocif.Server;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Remoting;

namespace Bocif.Tests
{
    // Test credential store: login anna/secret, employee number 1234 with signature 4321, card CARD1.
    class TestAuthProvider : IAuthenticationProvider
    {
        public AuthenticationIdentity GetIdentity(string name)
        {
            return name == "anna" ? new AuthenticationIdentity("anna", AuthenticationIdentity.HashPassword("secret"), 7) : null;
        }

        public RestrictedIdentity GetRestrictedIdentity(string name, string type)
        {
            if (type == "EmployeeNumber" && name == "1234") return new RestrictedIdentity(name, "4321", 8, type);
            if (type == "Identification" && name == "CARD1") return new RestrictedIdentity(name, null, 9, type);
            return null;
        }

        public string GetAuthenticationType(string name) { return null; }
        public bool IsInRole(string name, string role) { return false; }
        public event IdentityUpdated IdentityUpdated;
    }

    // Records what reached the handler and answers like a small Bocif server: REST at the root, BOSH at cm/.
    class TestHandler : IBocifHttpHandler
    {
        static readonly ResourceSerializer serializer = new ResourceSerializer();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly BlockingCollection<XmlElement> Received = new BlockingCollection<XmlElement>();
        public readonly BlockingCollection<XmlElement> Outbox = new BlockingCollection<XmlElement>();
        public string User, Session, Culture;
        public Employee Stored;

        public void ProcessRequest(HttpListenerContext context, Uri url)
        {
            var principal = (ISessionPrincipal)Thread.CurrentPrincipal;
            User = principal.Identity.Name;
            Session = principal.Session;
            Culture = CultureInfo.CurrentUICulture.Name;
            var path = url.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped).Substring("/webtime/rest/".Length);
            Requests.Enqueue(context.Request.HttpMethod + " " + path);
            var response = context.Response;
            if (path.StartsWith("cm/"))
            {
                HandleBosh(context);
                return;
            }
            if (context.Request.HttpMethod == "POST")
            {
                Stored = (Employee)ServerResourceSerializer.Deserialize(typeof(Employee), context.Request.InputStream, context.Request.Headers["Content-Encoding"], Encoding.UTF8);
                response.StatusCode = 201;
                return;
            }
            object result;
            var resource = path.Split('?')[0];
            if (resource.EndsWith("/404")) { response.StatusCode = 404; return; }
            if (resource.EndsWith("/409"))
            {
                response.StatusCode = 409;
                result = new Error { Message = "Exists", Description = "Employee 409 exists." };
            }
            else if (resource == "organizationalunit") result = new[] { new OrganizationalUnit { Name = "U1" } };
            else if (resource.Contains("/")) result = new Employee { EmployeeNumber = "E5" };
            else result = new[] { new Employee { EmployeeNumber = "E1" }, new Employee { EmployeeNumber = "E2" } };
            string encoding;
            var write = ServerResourceSerializer.SerializeDeferred(result, response.OutputStream, context.Request.Headers["Accept-Encoding"], out encoding, new UTF8Encoding(false));
            if (encoding != null) response.Headers["Content-Encoding"] = encoding;
            response.ContentType = "application/xml";
            write();
        }

        void HandleBosh(HttpListenerContext context)
        {
            HttpBindBody body;
            using (var reader = XmlReader.Create(context.Request.InputStream)) HttpBindBody.TryDeserialize(reader, out body);
            var reply = new HttpBindBody { SessionId = "s1", SessionIdSpecified = true };
            if (String.IsNullOrEmpty(body.SessionId)) { }
            else if (body.Type == "terminate") reply.Type = "terminate";
            else if (body.Elements != null) foreach (var e in body.Elements) Received.Add(e);
            else
            {
                XmlElement e;
                if (Outbox.TryTake(out e, 5000)) reply.Elements = new[] { e };
            }
            var ms = new MemoryStream();
            using (var w = XmlWriter.Create(ms, new XmlWriterSettings { OmitXmlDeclaration = true })) reply.Serialize(w);
            context.Response.ContentLength64 = ms.Length;
            ms.WriteTo(context.Response.OutputStream);
        }
    }

    class TestServer
    {
        public readonly TestHandler Handler = new TestHandler();
        public readonly Uri BaseUri;

        public TestServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri("http://localhost:" + port + "/webtime/rest/");
            var server = new BocifHttpServer("test", BaseUri.ToString());
            server.Handler = Handler;
            server.Authorizer = new BocifHttpAuthorizer(new TestAuthProvider(), false, TimeSpan.FromSeconds(5), StringComparer.InvariantCultureIgnoreCase);
            server.Start();
        }

        // A raw request as any HTTP agent sends it; returns the status code.
        public HttpWebResponse Send(string relative, string authorization, string ajaxOptions, string xAuthorization = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(BaseUri, relative));
            if (authorization != null) request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(authorization));
            if (xAuthorization != null) request.Headers["X-Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(xAuthorization));
            if (ajaxOptions != null) request.Headers["X-BocifAjax"] = ajaxOptions;
            request.Headers["X-BocifSession"] = "42";
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
        }
    }
}
