using System;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Server.Tests
{
	/// <summary>028's REST client against the running server, signed in as the service user.</summary>
	[Collection("Bocif server")]
	public class ClientTests
	{
		readonly HttpClient client = new HttpClient(new Uri(BocifServer.Prefix), BocifServer.User, BocifServer.Password);

		public ClientTests(BocifServer server) { }

		// The resource clients read and write what REST serves.
		[Fact]
		public void Resource_clients_read_and_write_through_the_server()
		{
			var units = new OrganizationalUnitClient(client);
			units.Create(new OrganizationalUnit { Name = "Klient enhet", Subsidiary = new Subsidiary { Name = "Klient AB" } });
			OrganizationalUnit unit = units.GetAll().Single(u => u.Name == "Klient enhet");
			string id = unit.Id[0].Value;
			((IOrganizationalUnitService)units).CreateOrganizationalUnit(null, unit.Id[0], new OrganizationalUnit { Name = "Klient underenhet", Subsidiary = unit.Subsidiary ?? new Subsidiary { Name = "Klient AB" } }, null);
			OrganizationalUnit read = units.Get(id, new ViewPeriod(new DateTime(2000, 1, 1), null), "SubUnit+Subsidiary");
			Assert.Equal("Klient AB", read.Subsidiary.Name);
			OrganizationalUnit sub = read.SubUnits.Single();
			Assert.Equal("Klient underenhet", sub.Name);

			units.Update(new OrganizationalUnit { Id = sub.Id, Name = "Klient underenheten" }, sub.Id[0].Value);
			Assert.Equal("Klient underenheten", units.Get(sub.Id[0].Value).Name);

			IRightsGroupService groups = new RightsGroupClient(client);
			groups.CreateRightsGroup(null, new RightsGroup { Name = "Klient grupp", Granted = new[] { RightsAttribute.Account_Read } }, null);
			RightsGroup group = groups.GetRightsGroups(null, null).Single(g => g.Name == "Klient grupp");
			Assert.Equal(new[] { RightsAttribute.Account_Read }, group.Granted);
			groups.DeleteRightsGroup(null, group, null);
			Assert.DoesNotContain(groups.GetRightsGroups(null, null), g => g.Name == "Klient grupp");
		}

		[Fact]
		public void Descendants_of_a_parent_unit_are_its_sub_units_only()
		{
			var units = new OrganizationalUnitClient(client);
			units.Create(new OrganizationalUnit { Name = "Gren", Subsidiary = new Subsidiary { Name = "Gren AB" } });
			Identifier top = units.GetAll().Single(u => u.Name == "Gren").Id[0];
			((IOrganizationalUnitService)units).CreateOrganizationalUnit(null, top, new OrganizationalUnit { Name = "Gren kvist", Subsidiary = new Subsidiary { Name = "Gren AB" } }, null);
			OrganizationalUnit[] descendants = ((IOrganizationalUnitService)units).GetOrganizationalUnitDescendantsWithInclude(null, top, new ViewPeriod(new DateTime(2000, 1, 1), null), null);
			Assert.Equal("Gren kvist", descendants.Single().Name);
		}

		[Fact]
		public void Server_errors_reach_the_client_with_the_error_body()
		{
			var e = Assert.Throws<BocifRequestException>(() => new OrganizationalUnitClient(client).Get("1", null, "NoSuchResource"));
			Assert.Equal("Unknown resource", e.Error.Message);
			Assert.NotEmpty(e.Error.Identifier);
		}
	}
}
