/*
 * Checks that BocifModel.Create fails without setting Current or raising ModelChanged. It covers
 * an unsupported URI scheme and a REST URI on a port where nothing listens. The collection
 * attribute keeps these tests from running alongside others that use the static
 * BocifModel.Current.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LanvoTo.WebTime.DataModels;
using Xunit;

namespace ViewModels.Tests
{
    [Collection("BocifModel.Current")]
    public class BocifModelTests
    {
        static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped at once,
            // so a later connection there finds nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Exception CreateFails(string uri, out int modelChanges)
        {
            var changes = 0;
            ModelChangedEventHandler onChanged = (s, e) => changes++;
            BocifModel.ModelChanged += onChanged;
            try
            {
                // Record.Exception gives null if Create succeeds. The finally block unsubscribes
                // even on failure and then copies the counted changes to the out parameter.
                return Record.Exception(() => BocifModel.Create(new BocifModelSettings { Uri = new Uri(uri), Username = "anna", Password = "secret" }));
            }
            finally
            {
                BocifModel.ModelChanged -= onChanged;
                modelChanges = changes;
            }
        }

        [Fact]
        public void AnUnknownSchemeIsRefusedAndNoModelIsSet()
        {
            int changes;
            var error = CreateFails("ftp://localhost/webtime/", out changes);
            Assert.IsType<NotSupportedException>(error);
            Assert.Null(BocifModel.Current);
            Assert.Equal(0, changes);
        }

        [Fact]
        public void RestSignInWithoutAServerFailsToConnect()
        {
            int changes;
            var error = CreateFails("http://localhost:" + FreePort() + "/webtime/rest/", out changes);
            var web = Assert.IsType<WebException>(error);
            Assert.Equal(WebExceptionStatus.ConnectFailure, web.Status);
            Assert.Null(BocifModel.Current);
            Assert.Equal(0, changes);
        }
    }
}
