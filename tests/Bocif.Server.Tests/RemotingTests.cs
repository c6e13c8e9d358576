using System;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>
	/// A remoting client in its own application domain (its own channels), signing in as 122's remoting client does, that
	/// finds the generic rights-group service through the component URI resolver.
	/// </summary>
	public class RemoteClient : MarshalByRefObject, IIdentityProvider
	{
		string user, password;

		public AuthenticationIdentity GetIdentity() { return user == null ? null : new AuthenticationIdentity(user, password); }
		public event EventHandler IdentityChanged { add { } remove { } }

		/// <summary>Creates a rights group and lists the names; a refusal gives the exception's type and message.</summary>
		public string CreateAndList(string user, string password, string name)
		{
			this.user = user;
			this.password = password;
			AuthenticationHelper.RegisterClientChannel("bocif-client", this, false);
			try
			{
				var resolver = (IComponentUriResolver)Activator.GetObject(typeof(IComponentUriResolver), "tcp://localhost:" + BocifServer.TcpPort + "/LanvoTo.zalnebex.se/ComponentUriResolver");
				string uri = resolver.GetUri("LanvoTo.zalnebex.se/Bocif/Services/IRightsGroupService");
				var service = (IBocifService<RightsGroup>)Activator.GetObject(typeof(IBocifService<RightsGroup>), uri);
				service.Create(OrganizationIdentifier.Default, new RightsGroup { Name = name, Granted = new[] { RightsAttribute.Account_Read } }, ViewPeriod.NowUntilForever);
				return string.Join(",", service.GetAll(OrganizationIdentifier.Default, ViewPeriod.Now, null).Select(g => g.Name).OrderBy(n => n));
			}
			catch (Exception e)
			{
				return e.GetType().Name + ": " + e.Message;
			}
		}

		/// <summary>The texts of a domain through the localized text service the resolver names, one "id=value" a line.</summary>
		public string ReadTexts(string user, string password, string domain)
		{
			this.user = user;
			this.password = password;
			AuthenticationHelper.RegisterClientChannel("bocif-client", this, false);
			var resolver = (IComponentUriResolver)Activator.GetObject(typeof(IComponentUriResolver), "tcp://localhost:" + BocifServer.TcpPort + "/LanvoTo.zalnebex.se/ComponentUriResolver");
			var texts = (ILocalizedTextProvider)Activator.GetObject(typeof(ILocalizedTextProvider), resolver.GetUri("LanvoTo.zalnebex.se/Bocif/ILocalizedTextService"));
			return string.Join("\n", texts.GetText(domain).Select(t => t.Key + "=" + t.Value));
		}

		/// <summary>Creates a root unit through the unit service 118's remoting model uses and reads its name back by the id given.</summary>
		public string CreateUnit(string user, string password, string name)
		{
			this.user = user;
			this.password = password;
			AuthenticationHelper.RegisterClientChannel("bocif-client", this, false);
			var units = (IOrganizationalUnitService)Activator.GetObject(typeof(IOrganizationalUnitService), "tcp://localhost:" + BocifServer.TcpPort + "/LanvoTo.zalnebex.se/Bocif/IOrganizationalUnitService");
			OrganizationalUnit created = units.CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = name, Subsidiary = new Subsidiary { Name = name + " AB" } }, ViewPeriod.NowUntilForever);
			return string.Join(",", units.GetOrganizationalUnits(OrganizationIdentifier.Default, created.Id, ViewPeriod.Now).Select(u => u.Name));
		}

		public static string Run(string user, string password, string name)
		{
			return InDomain(name, client => client.CreateAndList(user, password, name));
		}

		public static T InDomain<T>(string name, Func<RemoteClient, T> call)
		{
			AppDomain domain = AppDomain.CreateDomain("client-" + name, null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				return call((RemoteClient)domain.CreateInstanceAndUnwrap(typeof(RemoteClient).Assembly.FullName, typeof(RemoteClient).FullName));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}
	}

	[Collection("Bocif server")]
	public class RemotingTests
	{
		readonly BocifServer server;
		public RemotingTests(BocifServer server) { this.server = server; }

		// With credentials the generic service found through the resolver reads and creates.
		[Fact]
		public void Client_with_credentials_creates_and_reads_through_the_generic_service()
		{
			string names = RemoteClient.Run(BocifServer.User, BocifServer.Password, "Fjärrgrupp");
			Assert.Contains("Fjärrgrupp", names.Split(','));
			Assert.Contains("Systemadministratör", names.Split(','));
		}

		[Fact]
		public void Anonymous_and_wrong_password_are_refused()
		{
			string anonymous = RemoteClient.Run(null, null, "Anonym grupp");
			// The master's channel allows no anonymous calls: its sink throws before the call, and Mono's channel
			// reports that as a transport error.
			Assert.Equal("RemotingException: Tcp transport error.", anonymous);
			string wrong = RemoteClient.Run(BocifServer.User, "wrong", "Fel grupp");
			Assert.StartsWith("InvalidCredentialException", wrong);
		}

		// A unit created over remoting is stored (the service commits it, as the update does).
		[Fact]
		public void Client_creates_a_unit_that_is_read_back()
		{
			Assert.Equal("Fjärrenhet", RemoteClient.InDomain("unit", c => c.CreateUnit(BocifServer.User, BocifServer.Password, "Fjärrenhet")));
		}

		// A remote client reads a domain's texts from LocalizedTextService: the DefaultTexts the server stored at its
		// first message and a text of the database.
		[Fact]
		public void Client_reads_database_and_default_texts()
		{
			string body;
			server.Send("GET", "NoSuchResource/1", null, out body);
			var text = new LanvoToDataContext(new MsSqlDatabase(), server.Database.ConnectionString()).Text.New();
			text.DomainId = "LanvoTo.Component.Organization";
			text.TextId = "RemoteGreeting";
			text.LanguageId = "sv-SE";
			text.IsCustoom = true;
			text.TextValue = "Hej från databasen";
			text.Save();
			string[] texts = RemoteClient.InDomain("texts", c => c.ReadTexts(BocifServer.User, BocifServer.Password, "LanvoTo.Component.Organization")).Split('\n');
			Assert.Contains("UnknownResource=Unknown resource", texts);
			Assert.Contains("RemoteGreeting=Hej från databasen", texts);
		}
	}
}
