using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Tests
{
    public class ClientTests
    {
        static readonly TestServer server = new TestServer();

        static string LastRequest()
        {
            return server.Handler.Requests.Last();
        }

        [Fact]
        public void ClientBuildsResourceUrlsAndRoundTripsResourcesWithTheServer()
        {
            var http = new HttpClient(server.BaseUri, "anna", "secret") { Language = new CultureInfo("sv-SE") };
            var employees = new EmployeeClient(http);

            var one = employees.Get("5/x", new ViewPeriod(new DateTime(2011, 3, 28), null), "employment/resourcemembership",
                new Dictionary<string, string> { { "k", "v" } }, new Dictionary<string, string> { { "a", "1" }, { "b", "2" } });
            Assert.Equal("E5", one.EmployeeNumber);
            Assert.Equal("GET employee;k=v/5%2Fx?t=20110328-&p=a=1;b=2&i=employment%2Fresourcemembership", LastRequest());
            Assert.Equal("sv-SE", server.Handler.Culture);

            Assert.Equal(new[] { "E1", "E2" }, employees.GetAll().Select(e => e.EmployeeNumber));
            Assert.Equal("GET employee", LastRequest());

            employees.Create(new Employee { EmployeeNumber = "N1" }, ViewPeriod.NowUntilForever);
            Assert.Equal("POST employee?t=nowuntilforever", LastRequest());
            Assert.Equal("N1", server.Handler.Stored.EmployeeNumber);
        }

        [Theory]
        [InlineData("now", "t=now")]
        [InlineData("untilnow", "t=untilnow")]
        [InlineData("range", "t=20110328T093000-20110401")]
        [InlineData("none", "")]
        public void ViewPeriodsAreWrittenAsTheServerParsesThem(string period, string expectedQuery)
        {
            var viewPeriod = period == "now" ? ViewPeriod.Now : period == "untilnow" ? ViewPeriod.UntilNow
                : period == "range" ? new ViewPeriod(new DateTime(2011, 3, 28, 9, 30, 0), new DateTime(2011, 4, 1)) : null;
            new EmployeeClient(new HttpClient(server.BaseUri, "anna", "secret")).Get("5", viewPeriod);
            Assert.Equal("GET employee/5" + (expectedQuery.Length > 0 ? "?" + expectedQuery : ""), LastRequest());
        }

        [Fact]
        public void EmployeesAndUnitsWithoutIdentifiersAreReadAsTheWholeCollection()
        {
            IEmployeeService employees = new EmployeeClient(new HttpClient(server.BaseUri, "anna", "secret"));
            Assert.Equal(new[] { "E1", "E2" }, employees.GetEmployeesWithInclude(null, null, ViewPeriod.Now, "group").Select(e => e.EmployeeNumber));
            Assert.Equal("GET employee?t=now&i=group", LastRequest());

            IOrganizationalUnitService units = new OrganizationalUnitClient(new HttpClient(server.BaseUri, "anna", "secret"));
            Assert.Equal(new[] { "U1" }, units.GetOrganizationalUnitsWithInclude(null, null, ViewPeriod.Now, "").Select(u => u.Name));
        }

        [Fact]
        public void EmploymentPayrollRequestGoesAsQueryContextParameter()
        {
            IEmploymentService employments = new EmploymentClient(new HttpClient(server.BaseUri, "anna", "secret"));
            try { employments.GetEmploymentsWithInclude(null, null, ViewPeriod.Now, "resourcemembership", true); } catch (InvalidOperationException) { }
            Assert.Equal("GET employment?t=now&p=isPayrollRequest=true&i=resourcemembership", LastRequest());
        }

        [Fact]
        public void ErrorsMapToWrongCredentialsMissingResourceAndServerError()
        {
            var employees = new EmployeeClient(new HttpClient(server.BaseUri, "anna", "wrong"));
            Assert.Throws<InvalidCredentialException>(() => employees.Get("5"));

            employees = new EmployeeClient(new HttpClient(server.BaseUri, "anna", "secret"));
            Assert.Null(employees.Get("404"));
            var error = Assert.Throws<BocifRequestException>(() => employees.Get("409"));
            Assert.Equal("Exists", error.Message);
            Assert.Equal("Employee 409 exists.", ((IDetailedBocifException)error).Description);
        }

        [Fact]
        public void IdentificationTypeOfTheClientProgramsReachesTheServerAuthorizer()
        {
            var touch = new HttpClient(server.BaseUri, "1234", "4321") { IdentificationType = IdentificationType.Employee };
            Assert.Equal("E5", new EmployeeClient(touch).Get("5").EmployeeNumber);
            Assert.Equal("1234", server.Handler.User);

            var card = new HttpClient(server.BaseUri, "CARD1", null) { IdentificationType = IdentificationType.Barcode };
            Assert.Equal("E5", new EmployeeClient(card).Get("5").EmployeeNumber);

            touch.UpdateCredentials("1234", "0000");
            Assert.Throws<InvalidCredentialException>(() => new EmployeeClient(touch).Get("5"));
        }

        [Fact]
        public void NotificationsDisposedEndTheBoshSessionOnce()
        {
            var server = new TestServer(); // own server: the long-poll outlives the test
            var notifications = new NotificationClient(new HttpClient(server.BaseUri, "anna", "secret"), action => action.DynamicInvoke());
            int connected = 0, disconnected = 0;
            notifications.BoshClient.Connected += (s, e) => Interlocked.Increment(ref connected);
            notifications.BoshClient.Disconnected += (s, e) => Interlocked.Increment(ref disconnected);
            notifications.Connect();
            for (int i = 0; i < 100 && !notifications.IsConnected; i++) Thread.Sleep(100);

            notifications.Dispose();
            Thread.Sleep(6000); // the held long-poll (5 s) comes back after the terminate reply

            Assert.True(notifications.BoshClient.IsDisconnected);
            Assert.Equal(1, connected);
            Assert.Equal(1, disconnected);
        }

        [Fact]
        public void NotificationsSubscribeOverBoshAndRaiseChangesAndProgress()
        {
            var server = new TestServer(); // own server: the long-poll outlives the test
            var http = new HttpClient(server.BaseUri, "anna", "secret");
            var dispatched = 0;
            var notifications = new NotificationClient(http, action => { dispatched++; action.DynamicInvoke(); });
            var changed = new BlockingCollectionOf<ResourceChangedEventArgs>();
            var progress = new BlockingCollectionOf<RequestProgressEventArgs>();
            notifications.ResourceChanged += (s, e) => changed.Add(e);
            notifications.UndispatchedRequestProgress += (s, e) => progress.Add(e);

            notifications.Subscribe(new CalcQueueClient(http), "12");
            notifications.Connect();
            var subscribe = server.Handler.Received.Take(new CancellationTokenSource(10000).Token);
            Assert.Equal("subscribe|calcqueue|12", subscribe.GetAttribute("type") + "|" + subscribe.GetAttribute("resource") + "|" + subscribe.GetAttribute("identifier"));
            Assert.Equal("s1", http.SessionProvider.SessionId);

            server.Handler.Outbox.Add(new ResourceChangedNotification { Type = "Delete", Resource = "CalcQueue", Identifier = "12", Period = "1:5" }.ToXmlElement());
            var change = changed.Take();
            Assert.Equal("Delete CalcQueue 12 1:5", change.Type + " " + change.Resource + " " + change.Identifier + " " + change.Period);

            server.Handler.Outbox.Add(new QueryStatusNotification { Type = "progress", Status = "3/4" }.ToXmlElement());
            var p = progress.Take();
            Assert.Equal(0.75, p.ProgressPercentage);
            Assert.Equal(1, dispatched); // only ResourceChanged went through the dispatcher
            notifications.Dispose();
        }

        class BlockingCollectionOf<T> : System.Collections.Concurrent.BlockingCollection<T>
        {
            public new T Take() { return base.Take(new CancellationTokenSource(10000).Token); }
        }
    }
}
