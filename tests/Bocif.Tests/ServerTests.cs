/*
 * Tests the HTTP server's authentication and serialization with raw requests to the shared
 * in-process TestServer. It covers Basic login and restricted identities chosen by the X-BocifAjax
 * Identification option. It also covers the XAuth variant, which refuses with 200 and an
 * X-WWW-Authenticate header, the parsing of that option header, and compression choice in the
 * server serializer. TestServer.Send always sets X-BocifSession to 42, which the handler then
 * reads as the principal's session.
 */
using System.Net;
using LanvoTo.Bocif.Server;
using Xunit;

namespace Bocif.Tests
{
    public class ServerTests
    {
        static readonly TestServer server = new TestServer();

        [Fact]
        public void ServesAuthenticatedRequestToHandlerAndRefusesWrongPassword()
        {
            using (var ok = server.Send("employee/5", "anna:secret", null))
                Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
            Assert.Equal("anna", server.Handler.User);
            Assert.Equal("42", server.Handler.Session);

            // Clears User so the null check below shows the refused request never reached the
            // handler.
            server.Handler.User = null;
            using (var refused = server.Send("employee/5", "anna:wrong", null))
            {
                Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                Assert.Contains("Basic", refused.Headers["WWW-Authenticate"]);
            }
            Assert.Null(server.Handler.User);
        }

        /// <summary>
        /// A restricted identity is accepted only when the Identification option names its type.
        /// The last row sends valid employee number credentials without the option and is refused,
        /// since the login store knows only one login name.
        /// </summary>
        [Theory]
        [InlineData("1234:4321", "Identification=EmployeeNumber", HttpStatusCode.OK)]
        [InlineData("1234:1111", "Identification=EmployeeNumber", HttpStatusCode.Unauthorized)]
        [InlineData("CARD1:", "Identification=Identification", HttpStatusCode.OK)]
        [InlineData("CARD2:", "Identification=Identification", HttpStatusCode.Unauthorized)]
        [InlineData("1234:4321", null, HttpStatusCode.Unauthorized)]
        public void RestrictedIdentitiesFollowTheIdentificationOption(string credentials, string options, HttpStatusCode expected)
        {
            using (var response = server.Send("employee/5", credentials, options))
                Assert.Equal(expected, response.StatusCode);
        }

        [Fact]
        public void XAuthRefusalIsOkWithXWwwAuthenticateSoBrowsersShowNoDialog()
        {
            // With XAuth the credentials travel in X-Authorization instead of Authorization.
            using (var ok = server.Send("employee/5", null, "XAuth=true", "anna:secret"))
                Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
            using (var refused = server.Send("employee/5", null, "XAuth=true", "anna:wrong"))
            {
                Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                Assert.Contains("Basic", refused.Headers["X-WWW-Authenticate"]);
                Assert.Null(refused.Headers["WWW-Authenticate"]);
            }
        }

        [Theory]
        [InlineData(null, false, BocifAuthenticationSource.Login)]
        [InlineData("XAuth=true;Identification=EmployeeNumber", true, BocifAuthenticationSource.EmployeeNumber)]
        [InlineData("identification=Identification;xauth=TRUE", true, BocifAuthenticationSource.Identification)]
        [InlineData("Identification=employeenumber", false, BocifAuthenticationSource.Login)]
        public void ParsesXBocifAjaxOptions(string header, bool xAuth, BocifAuthenticationSource source)
        {
            // Option names and the true value match in any case and any order, but the
            // identification value employeenumber in lower case falls back to Login.
            var options = BocifOptions.ParseHeader(header);
            Assert.Equal(xAuth, options.UseXAuthenticationHeader);
            Assert.Equal(source, options.Identification);
        }

        [Fact]
        public void ServerSerializerNegotiatesCompressionAndRefusesUnknownEncoding()
        {
            string chosen;
            // From br, deflate, gzip the serializer picks deflate and passes over br. With only br
            // it picks nothing and chosen is null, and Deserialize refuses a br body with
            // ArgumentException.
            ServerResourceSerializer.SerializeDeferred(new LanvoTo.WebTime.Bocif.Error(), new System.IO.MemoryStream(), "br, deflate, gzip", out chosen, System.Text.Encoding.UTF8);
            Assert.Equal("deflate", chosen);
            ServerResourceSerializer.SerializeDeferred(new LanvoTo.WebTime.Bocif.Error(), new System.IO.MemoryStream(), "br", out chosen, System.Text.Encoding.UTF8);
            Assert.Null(chosen);
            Assert.Throws<System.ArgumentException>(() => ServerResourceSerializer.Deserialize(typeof(LanvoTo.WebTime.Bocif.Error), new System.IO.MemoryStream(), "br", System.Text.Encoding.UTF8));
        }
    }
}
