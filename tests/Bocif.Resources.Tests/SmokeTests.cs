using System.Net;
using System.Text;
using Xunit;

namespace Bocif.Resources.Tests
{
	[Collection("server")]
	public class SmokeTests
	{
		readonly Server server;
		public SmokeTests(Server server) { this.server = server; }

		[Fact]
		public void ServerTime()
		{
			var r = Server.Get("ServerTime");
			Assert.True(r.StatusCode == HttpStatusCode.OK, Encoding.UTF8.GetString(Server.Body(r)) + Server.Log());
			Assert.Equal("", Encoding.UTF8.GetString(Server.Body(r)) + Server.Log());
		}
	}
}
