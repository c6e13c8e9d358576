using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Database.Tests;
using Server.Tests;
using LanvoTo.Entities;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using master;
using PRITANEX.Shared.Orm;
using TsMasterConfig;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// Job 1 (sign in) against the running server: the server host from the shipped configuration (licence entry left out)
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
                string password = ServiceUser.GeneratePassword();
                ServiceUser.Create(new LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString()), "webTime Service", "service", password);
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                var serializer = new XmlSerializer(typeof(Hosts));
                Hosts hosts;
                using (FileStream s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
                    hosts = (Hosts)serializer.Deserialize(s);
                string prefix = "http://localhost:10361/webtime/rest/";
                hosts.m_databaseConnectionString = standIn.ConnectionString();
                hosts.m_tcpPort = 10360;
                hosts.m_tcpPortSpecified = true;
                hosts.m_httpPort = prefix;
                hosts.m_hostComponents[0].m_component.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll");
                hosts.m_hostComponents[0].m_component.Find(x => x.m_fileName == "LanvoTo.Component.Organization.dll").m_enabled = true;
                string file = Path.Combine(dir, "client121-" + hosts.m_tcpPort + ".xml");
                using (FileStream s = File.Create(file))
                    serializer.Serialize(s, hosts);
                using (var server = new ServerProcess("-d " + file))
                {
                    try
                    {
                        System.Func<string> log = () => server.Output;
                        bool started = false; // REST starts after the default texts are seeded, most of a minute here
                        for (int i = 0; i < 3 && !started; i++)
                            started = server.WaitFor("HTTP Server REST started for prefix " + prefix);
                        Assert.True(started, log());

                        // A wrong password is refused by the server's authentication.
                        var refused = Record.Exception(() => BocifModel.Create(new BocifModelSettings { Uri = new Uri(prefix), Username = "service", Password = password + "x" }));
                        Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)Inner<WebException>(refused).Response).StatusCode);
                        Assert.Null(BocifModel.Current);

                        // The service user gets past authentication; signing in reads the organization, whose
                        // licensing the licence runtime guards: without the licence entry the server refuses it,
                        // and the client keeps no model.
                        var guarded = Record.Exception(() => BocifModel.Create(new BocifModelSettings { Uri = new Uri(prefix), Username = "service", Password = password }));
                        Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)Inner<WebException>(guarded).Response).StatusCode);
                        Assert.Contains("LicenseRuntimeCaller.get_LicensedCustomer", log());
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
