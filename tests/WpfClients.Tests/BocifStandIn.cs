/*
 * Runs a real HTTP REST server on a local port with basic login for one user. It records every
 * request and decides each reply from tables that tests set. For each request it logs the request
 * first, then deserializes any PUT or POST body by resource name, then applies forced failures,
 * then refusals, then stores the body, or otherwise answers a GET from Answers. Requests and
 * Received are filled on server threads while tests poll them, so they are concurrent collections.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LanvoTo.Bocif.Server;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Remoting;

namespace WpfClients.Tests
{
	// Login anna/secret.
	class AuthProvider : IAuthenticationProvider
	{
		public AuthenticationIdentity GetIdentity(string name)
		{
			return name == "anna" ? new AuthenticationIdentity("anna", AuthenticationIdentity.HashPassword("secret"), 7) : null;
		}

		public RestrictedIdentity GetRestrictedIdentity(string name, string type) { return null; }
		public string GetAuthenticationType(string name) { return null; }
		public bool IsInRole(string name, string role) { return false; }
		public event IdentityUpdated IdentityUpdated;
	}

	/// <summary>
	/// 029's REST server (authentication, serializer) with a handler that records each request ("PUT employee/5;...")
	/// and the resources sent, and answers GETs and failures from what a test sets.
	/// </summary>
	class BocifStandIn : IBocifHttpHandler
	{
		public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
		public readonly ConcurrentQueue<object> Received = new ConcurrentQueue<object>();
		public readonly ConcurrentDictionary<string, object> Answers = new ConcurrentDictionary<string, object>();
		/// <summary>A request whose path contains a key fails (500) as many times as its value says.</summary>
		public readonly ConcurrentDictionary<string, int> Failures = new ConcurrentDictionary<string, int>();
		public Func<string, object, bool> Refuse = (path, resource) => false;
		public readonly Uri BaseUri;

		public BocifStandIn(int port)
		{
			BaseUri = new Uri("http://localhost:" + port + "/webtime/rest/");
			Answers["organization"] = new[] { new Organization { Name = "Test" } };
			var server = new BocifHttpServer("test", BaseUri.ToString());
			server.Handler = this;
			server.Authorizer = new BocifHttpAuthorizer(new AuthProvider(), false, TimeSpan.FromSeconds(5), StringComparer.InvariantCultureIgnoreCase);
			server.Start();
		}

		static Type TypeOf(string resource)
		{
			switch (resource)
			{
				case "employee": return typeof(Employee);
				case "registration": return typeof(Registration);
				case "message": return typeof(Message);
				default: return typeof(object);
			}
		}

		public void ProcessRequest(HttpListenerContext context, Uri url)
		{
			// The path keeps matrix parameters and query but drops the base path, giving for
			// example "employee;recalculate=true/6?t=20240301-20240331"; the resource name is the
			// part before the first ';', '/' or '?', lower-cased.
			var path = url.GetComponents(UriComponents.PathAndQuery, UriFormat.Unescaped).Substring(BaseUri.AbsolutePath.Length);
			var method = context.Request.HttpMethod;
			Requests.Enqueue(method + " " + path);
			var resource = path.Split(';', '/', '?')[0].ToLowerInvariant();
			object received = null;
			// TypeOf picks the type the body is read as, and resource names other than employee,
			// registration and message are read as object.
			if (method == "POST" || method == "PUT")
				received = ServerResourceSerializer.Deserialize(TypeOf(resource), context.Request.InputStream, context.Request.Headers["Content-Encoding"], Encoding.UTF8);
			// A matching key is decremented, and the request fails while the new count is still 0
			// or more, so a value of 1 fails once (1 becomes 0) and a value of 5 fails five times.
			foreach (var failure in Failures)
				if (path.Contains(failure.Key) && Failures.AddOrUpdate(failure.Key, 0, (k, n) => n - 1) >= 0)
				{
					context.Response.StatusCode = 500;
					return;
				}
			if (received != null)
			{
				if (Refuse(path, received))
				{
					context.Response.StatusCode = 500;
					return;
				}
				Received.Enqueue(received);
				// A stored body gets 201 for POST and 200 for PUT, with no response body.
				context.Response.StatusCode = method == "POST" ? 201 : 200;
				return;
			}
			object answer;
			if (!Answers.TryGetValue(resource, out answer))
			{
				context.Response.StatusCode = 404;
				return;
			}
			string encoding;
			// The serializer chooses an encoding from Accept-Encoding, and the headers are set
			// before write() runs because they must go out ahead of the body.
			var write = ServerResourceSerializer.SerializeDeferred(answer, context.Response.OutputStream, context.Request.Headers["Accept-Encoding"], out encoding, new UTF8Encoding(false));
			if (encoding != null) context.Response.Headers["Content-Encoding"] = encoding;
			context.Response.ContentType = "application/xml";
			write();
		}
	}
}
