using System;
using System.Linq;
using System.Net;
using Database.Tests;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using TsMasterConfig;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// Sign in against the running server: the server host from the shipped configuration (licence entry left out)
    /// with the Bocif server (038) on the SQL Server stand-in, and the service user 122 creates.
    /// </summary>
    [Collection("Signed in")]
    public class ServerTests
    {
        static T Inner<T>(Exception e) where T : Exception
        {
            for (; e != null; e = e.InnerException)
                if (e is T)
                    return (T)e;
            throw new Xunit.Sdk.XunitException("No " + typeof(T).Name + " in " + e);
        }

        [Fact]
        public void SignIn_IsAuthenticatedAndThenRefusedAtTheLicenceGuardedOrganization()
        {
            using (var standIn = new StandIn())
            {
                string password = ServiceUser.GeneratePassword(), prefix = "http://localhost:10361/webtime/rest/";
                using (var server = LicensedServer.Start(standIn, password, 10360, prefix, "-d ", c => c.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll")))
                {
                    try
                    {
                        // A wrong password is refused by the server's authentication.
                        var refused = Record.Exception(() => BocifModel.Create(new BocifModelSettings { Uri = new Uri(prefix), Username = "service", Password = password + "x" }));
                        Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)Inner<WebException>(refused).Response).StatusCode);
                        Assert.Null(BocifModel.Current);

                        // The service user gets past authentication; signing in reads the organization, whose
                        // licensing the licence runtime guards: without the licence entry the server refuses it,
                        // and the client keeps no model.
                        var guarded = Record.Exception(() => BocifModel.Create(new BocifModelSettings { Uri = new Uri(prefix), Username = "service", Password = password }));
                        Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)Inner<WebException>(guarded).Response).StatusCode);
                        Assert.Contains("LicenseRuntimeCaller.get_LicensedCustomer", server.Output);
                        Assert.Null(BocifModel.Current);
                    }
                    finally
                    {
                        BocifModel.Clear();
                    }
                }
            }
        }
    }
}
