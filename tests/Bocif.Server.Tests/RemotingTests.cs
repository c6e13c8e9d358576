using System;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.WebTime.Bocif;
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

		public static string Run(string user, string password, string name)
		{
			AppDomain domain = AppDomain.CreateDomain("client-" + name, null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				var client = (RemoteClient)domain.CreateInstanceAndUnwrap(typeof(RemoteClient).Assembly.FullName, typeof(RemoteClient).FullName);
				return client.CreateAndList(user, password, name);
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
		public RemotingTests(BocifServer server) { }

		// Job 4: with credentials the generic service found through the resolver reads and creates.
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
	}
}
