using System;
using System.Linq;
using System.Net;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using PRITANEX.Shared.Remoting;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>
	/// The Bocif server with two units: Anna (web login, employee number with signature, card) and the manager Bo in
	/// Lager (Anna a person since 2025, employed since 2026), Cecilia in Kontor. Bo sees the units (View on all) and reads employees (Get) on Lager only; the
	/// terminals' card number field is 6 digits.
	/// </summary>
	public class AuthenticationServer : IDisposable
	{
		public readonly TestServer Server = new TestServer(10320, 10321, "100;Tidregistrering/Personregister");
		public readonly OrganizationalUnit Lager, Kontor;
		public readonly Employment Anna, Bo, Cecilia;

		public AuthenticationServer()
		{
			Lager = Server.CreateUnit("Lager");
			Kontor = Server.CreateUnit("Kontor");
			Anna = Server.CreateEmployee("Anna", "1001", Lager, "anna", "secret", "000123", "4711");
			Bo = Server.CreateEmployee("Bo", "1002", Lager, "bo", "chef");
			Cecilia = Server.CreateEmployee("Cecilia", "1003", Kontor);
			Server.Grant("bo", null, "Läsare", RightsAttribute.View);
			Server.Grant("bo", Lager, "Lagerchef", RightsAttribute.Get);
			// Anna is a person since 2025, in Lager (an employment) since 2026.
			var c = Server.Entities();
			var history = c.EmployeeHistory.LoadSingleOrNullForUpdate(h => h.Oid_EmpId == int.Parse(Anna.Employee.Id[0].Value));
			history.From = new DateTime(2025, 1, 1);
			history.Save();
			var settings = c.Settings.New();
			settings.Name = "TimeRTerminal";
			settings.SettingsValue = TerminalEntityHandler.SerializeBaseParameters(new TimeRBaseParameters { CardNumberField = new TimeRCardField { Length = 6 } });
			settings.Save();
		}

		public void Dispose() { Server.Dispose(); }
	}

	public class AuthenticationTests : IClassFixture<AuthenticationServer>
	{
		readonly AuthenticationServer s;
		public AuthenticationTests(AuthenticationServer s) { this.s = s; }

		static int Id(Identifier[] id) { return int.Parse(id.Single(i => i.Source == null).Value); }

		// The status of a REST read signing in as user with password, identified as the terminal or web client says.
		HttpStatusCode Status(string user, string password, IdentificationType type, string path = "organization")
		{
			var e = Record.Exception(() => s.Server.Client(user, password, type).Get<Organization[]>(new Uri(path, UriKind.Relative)));
			return e == null ? HttpStatusCode.OK : ((HttpWebResponse)((WebException)e.InnerException).Response).StatusCode;
		}

		[Fact]
		public void LoginNameEmployeeNumberAndPaddedCardEachGiveTheirIdentity()
		{
			var provider = s.Server.Component<IAuthenticationProvider>("LanvoTo.zalnebex.se/Bocif/AuthenticationService");

			// The web identity crosses remoting as name and password hash only (its employee id stays in the server).
			var web = provider.GetIdentity("anna");
			Assert.True(web.AuthenticateAgainst("secret"));
			Assert.False(web.AuthenticateAgainst("wrong"));
			var number = provider.GetRestrictedIdentity("1001", "EmployeeNumber");
			Assert.Equal(Id(s.Anna.Employee.Id), number.EmployeeId);
			Assert.Equal("4711", number.Signature);
			var card = provider.GetRestrictedIdentity("123", "Identification");
			Assert.Equal(Id(s.Anna.Employee.Id), card.EmployeeId);
			Assert.Equal("000123", card.Name);

			// The same three sign in over REST; the web login reads itself as the current employee.
			Assert.Equal(Id(s.Bo.Employee.Id), Id(new EmployeeClient(s.Server.Client("bo", "chef")).Get("!").Id));
			Assert.Equal(HttpStatusCode.OK, Status("1001", "4711", IdentificationType.EmployeeNumber));
			Assert.Equal(HttpStatusCode.OK, Status("123", "", IdentificationType.Identification));
		}

		[Fact]
		public void WrongPasswordSignatureOrCardIsRefused()
		{
			Assert.Equal(HttpStatusCode.Unauthorized, Status("anna", "wrong", IdentificationType.Login));
			Assert.Equal(HttpStatusCode.Unauthorized, Status("nobody", "secret", IdentificationType.Login));
			Assert.Equal(HttpStatusCode.Unauthorized, Status("1001", "1111", IdentificationType.EmployeeNumber));
			// An employee without a signature cannot sign in by number at all.
			Assert.Equal(HttpStatusCode.Unauthorized, Status("1003", "", IdentificationType.EmployeeNumber));
			// Padded to six digits "12" is 000012, nobody's card.
			Assert.Equal(HttpStatusCode.Unauthorized, Status("12", "", IdentificationType.Identification));
			Assert.Null(s.Server.Component<IAuthenticationProvider>("LanvoTo.zalnebex.se/Bocif/AuthenticationService").GetIdentity("nobody"));
		}

		[Fact]
		public void WithoutTheRightOnAUnitItsEmployeesAreNotReadAndItsEffectiveRightsSayWhy()
		{
			var bo = s.Server.Client("bo", "chef");
			var employees = new EmployeeClient(bo);

			Assert.Equal(new[] { "Anna", "Bo" }, employees.GetAll().Select(e => e.Name.FirstName).OrderBy(n => n).ToArray());
			Assert.NotNull(employees.Get(Id(s.Anna.Employee.Id).ToString()));
			Assert.Null(employees.Get(Id(s.Cecilia.Employee.Id).ToString()));

			var units = new OrganizationalUnitClient(bo).GetAll(ViewPeriod.Now, "OrganizationalUnitEffectiveRights");
			var lager = units.Single(u => u.Name == "Lager").EffectiveRights;
			var kontor = units.Single(u => u.Name == "Kontor").EffectiveRights;
			Assert.Contains(RightsAttribute.Get, lager);
			Assert.DoesNotContain(RightsAttribute.Get, kontor);
			Assert.Contains(RightsAttribute.View, kontor);
		}

		[Fact]
		public void UnitRightsReachAnEmployeeOnlyWhileTheEmployeeBelongsToTheUnit()
		{
			var employees = new EmployeeClient(s.Server.Client("bo", "chef"));
			string anna = Id(s.Anna.Employee.Id).ToString();

			Assert.NotNull(employees.Get(anna, new ViewPeriod(new DateTime(2026, 6, 1), new DateTime(2026, 6, 2))));
			Assert.Null(employees.Get(anna, new ViewPeriod(new DateTime(2025, 6, 1), new DateTime(2025, 6, 2))));
		}
	}
}
