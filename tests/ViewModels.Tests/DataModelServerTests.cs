/*
 * Starts one TestServer per test class with a unit, an employee with a login, and that employee's
 * rights. It then checks BocifModel.Create over REST (the server's prefix) and over remoting (a
 * tcp URI on the server's TCP port). The checks cover sign-in and reads, change notifications, a
 * registration read back through its workday, refused passwords and licence flags. Each test's
 * Dispose clears the static model, so every test starts with Current null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Threading;
using System.Xml;
using Bocif.Server.Tests;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using Xunit;

namespace ViewModels.Tests
{
	/// <summary>
	/// The Bocif server (038) licensed for employees and project reporting only, with the unit Lager and Anna in it;
	/// Anna reads the organization and the units and holds every right on Lager.
	/// </summary>
	public class DataModelServer : IDisposable
	{
		/// <summary>
		/// The third argument is the licence; the last test passes null to get an unlicensed
		/// server.
		/// </summary>
		public readonly TestServer Server = new TestServer(10324, 10325, "100;Tidregistrering/Personregister;Delsystem: Projektsystemet");
		public readonly OrganizationalUnit Lager;
		public readonly Employment Anna;

		public DataModelServer()
		{
			Lager = Server.CreateUnit("Lager");
			// The login name and password here match the defaults that Create uses.
			Anna = Server.CreateEmployee("Anna", "1001", Lager, "anna", "secret");
			// A null unit grants View and OrganizationRights organization-wide. The next grant
			// gives every RightsAttribute value on Lager only.
			Server.Grant("anna", null, "Läsare", RightsAttribute.View, RightsAttribute.OrganizationRights);
			Server.Grant("anna", Lager, "Lagerchef", Enum.GetValues(typeof(RightsAttribute)).Cast<RightsAttribute>().ToArray());
		}

		public void Dispose() { Server.Dispose(); }
	}

	/// <summary>118's data models (BocifModel.Create) against the running server, over REST and over remoting.</summary>
	[Collection("BocifModel.Current")]
	public class DataModelServerTests : IClassFixture<DataModelServer>, IDisposable
	{
		readonly DataModelServer s;
		public DataModelServerTests(DataModelServer s) { this.s = s; }
		/// <summary>
		/// Clearing after every test keeps one test's model from leaking into the next one's
		/// Current.
		/// </summary>
		public void Dispose() { BocifModel.Clear(); }

		BocifModel Create(string uri, string password = "secret")
		{
			return BocifModel.Create(new BocifModelSettings { Uri = new Uri(uri), Username = "anna", Password = password });
		}

		string Remoting { get { return "tcp://localhost:" + s.Server.TcpPort + "/"; } }

		[Fact]
		public void RestAndRemotingModelsSignInAndReadTheSignedInEmployeeAndTheUnits()
		{
			// Create picks the model type from the scheme: the http prefix gives BocifRestModel
			// and the tcp URI gives BocifRemotingModel.
			var rest = Create(s.Server.Prefix);
			Assert.IsType<BocifRestModel>(rest);
			Assert.Same(rest, BocifModel.Current);
			Assert.Equal("Testkund", rest.Organizations.Single().Name);
			// "!" resolves to the signed-in employee.
			Assert.Equal("Anna", rest.Employees.Get("!").Name.FirstName);
			Assert.Equal("Lager", rest.OrganizationalUnits.GetAll().Single().Name);
			// The include path expands the unit's resources down to their employees, so member
			// names can be read.
			var unit = rest.OrganizationalUnits.Get(s.Lager.Id[0].Value, ViewPeriod.Now, "resourcemembership/employment/employee");
			Assert.Contains("Anna", unit.Resources.Select(r => r.Employment.Employee.Name.FirstName));

			var remoting = Create(Remoting);
			Assert.IsType<BocifRemotingModel>(remoting);
			Assert.Equal("Testkund", remoting.Organizations.Single().Name);
		}

		[Fact]
		public void StoredRegistrationArrivesAsChangeNotification()
		{
			var model = Create(s.Server.Prefix);
			var received = new List<ResourceChangedNotification>();
			model.EnableNotifications();
			// The notification client's events go through the model's WPF dispatcher (no Application under Mono),
			// so the test listens on its BOSH session.
			model.Notifications.BoshClient.MessageRecived += (o, e) =>
			{
				foreach (XmlElement element in e.GetData())
				{
					ResourceChangedNotification n;
					if (ResourceChangedNotification.TryParse(element, out n)) lock (received) received.Add(n);
				}
			};
			// Waits up to 200 × 100 ms for the session and does not fail if it never connects; the
			// later wait fails instead.
			for (int i = 0; i < 200 && !model.Notifications.IsConnected; i++) Thread.Sleep(100);
			string anna = s.Anna.Employee.Id[0].Value;
			model.Notifications.Subscribe("Employee", anna, "Registration");
			// A fixed pause between subscribing and storing the registration.
			Thread.Sleep(1500);

			var time = DateTime.Today.AddHours(7);
			model.Registrations.Create(new Registration { Employee = new Employee { Id = s.Anna.Employee.Id }, Time = time, TimeSpecified = true, Type = RegistrationType.Entry, TypeSpecified = true }, ViewPeriod.Now);

			ResourceChangedNotification change = null;
			// The sleep sits in the loop's increment, so each failed check waits 100 ms, up to
			// about 20 s in all. The lock matches the handler, which adds to the list from the
			// session's thread.
			for (int i = 0; i < 200 && change == null; i++, Thread.Sleep(100))
				lock (received) change = received.FirstOrDefault(n => n.Resource == "Employee" && n.Identifier == anna);
			Assert.NotNull(change);
			Assert.Equal("Registration", change.SubResource);
		}

		// A registration stored through the model is read in its workday (WorkdayViewModel's include) once the calc
		// worker has calculated the day; the calculation needs the employment's contract and the membership's schedules.
		[Fact]
		public void StoredRegistrationIsReadInItsWorkday()
		{
			// Contract and employment are created with direct clients on the server's service, not
			// through the model under test.
			var contracts = new ContractClient(s.Server.Service);
			contracts.Create(new Contract { Name = "Bas", Type = "Basavtal" });
			var employments = new EmploymentClient(s.Server.Service);
			employments.Create(new Employment
			{
				EmploymentNumber = "1002",
				Employee = new Employee { Name = new EmployeeName { FirstName = "Bertil", LastName = "Test" }, EmployeeNumber = "1002" },
				Contract = new Contract { Id = contracts.GetAll().Single(c => c.Name == "Bas").Id },
				ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = s.Lager.Id }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule() } }
			}, TestServer.Since2026);
			// Including employee and memberships supplies the ids used for the registration and
			// for the lookup below.
			var bertil = employments.GetAll(ViewPeriod.Now, "employee+resourcemembership").Single(e => e.EmploymentNumber == "1002");

			var model = Create(s.Server.Prefix);
			var day = DateTime.Today.AddDays(-1);
			model.Registrations.Create(new Registration { Employee = new Employee { Id = bertil.Employee.Id }, Time = day.AddHours(7), TimeSpecified = true, Type = RegistrationType.Entry, TypeSpecified = true }, ViewPeriod.Now);
			Registration read = null;
			// Polls up to 120 × 500 ms, about 60 s. Null Workdays or WorkdayIntervals count as
			// empty until the calc worker has produced the day.
			for (int i = 0; i < 120 && read == null; i++, Thread.Sleep(500))
				read = (model.ResourceMemberships.Get(bertil.ResourceMemberships[0].Id[0].Value, new ViewPeriod(day, day.AddDays(1)),
						"workday/workdayinterval/registration|workday/workdayinterval/workdayintervaladministration|workday/workdayinterval/accounttransaction/account").Workdays ?? new Workday[0])
					.SelectMany(w => w.WorkdayIntervals ?? new WorkdayInterval[0]).SelectMany(w => w.Registrations).FirstOrDefault();
			Assert.NotNull(read);
			Assert.Equal(day.AddHours(7), read.Time);
			Assert.Equal(RegistrationType.Entry, read.Type);
		}

		[Fact]
		public void WrongPasswordIsRefusedOverRestAndRemoting()
		{
			// REST reports a bad password as InvalidCredentialException. Over remoting, only some
			// exception is required.
			Assert.IsType<InvalidCredentialException>(Record.Exception(() => Create(s.Server.Prefix, "wrong")));
			Assert.NotNull(Record.Exception(() => Create(Remoting, "wrong")));
			Assert.Null(BocifModel.Current);
		}

		[Fact]
		public void LicenceFlagsFollowTheLicensedObjects()
		{
			Create(s.Server.Prefix);
			// The licence view model is filled as a side effect of a successful Create.
			var licence = LicenseViewModel.Current;
			Assert.True(licence.HasProjectReporting);
			Assert.False(licence.HasCostCentreReporting);
			Assert.False(licence.HasSchedulePlan);
			Assert.False(licence.HasPersonnelLedger);
		}

		[Fact]
		public void WithoutALicenceTheOrganizationCannotBeReadAndNoModelIsMade()
		{
			// The unlicensed server uses its own ports, so the fixture's server keeps running
			// beside it.
			using (var unlicensed = new TestServer(10326, 10327, null))
			{
				var error = Record.Exception(() => BocifModel.Create(new BocifModelSettings { Uri = new Uri(unlicensed.Prefix), Username = TestServer.User, Password = TestServer.Password }));
				var request = Assert.IsType<BocifRequestException>(error);
				// The cause is unwrapped from the request exception: its inner WebException's
				// response carries status 500.
				Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)((WebException)request.InnerException).Response).StatusCode);
				Assert.Null(BocifModel.Current);
			}
		}
	}
}
