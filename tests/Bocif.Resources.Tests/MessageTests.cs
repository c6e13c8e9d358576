using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>Internal messages between employees (content stored encrypted, read status per recipient).</summary>
	[Collection("server")]
	public class MessageTests
	{
		readonly Server server;
		public MessageTests(Server server) { this.server = server; }

		[Fact]
		public void Message_to_an_employee_is_stored_encrypted_and_listed_unread_for_the_recipient()
		{
			var permissions = new Rest<Permission>(server.Client(), "permission");
			foreach (Identifier[] employee in new[] { server.Anna, server.Bo })
				permissions.Create(new Permission { Item = new Employee { Id = employee }, OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
					Rights = new RightsGroup { Name = "Meddelanden", Granted = new[] { RightsAttribute.SendPersonalMessage, RightsAttribute.ReadPersonalMessage } } });
			var anna = new HttpClient(new Uri(Server.Prefix), "anna", "anna-pw");
			var bo = new HttpClient(new Uri(Server.Prefix), "bo", "bo-pw");
			new MessageClient(anna).Create(new InternalMessage { From = new Employee { Id = server.Anna }, To = new Employee { Id = server.Bo }, Subject = "Byte av pass", Content = "Kan du ta fredag?", Category = MessageCategory.Personal });

			Message received = new MessageClient(bo).GetAll().Single();
			Assert.Equal("Kan du ta fredag?", received.Content);
			Assert.Equal(MessageStatus.UnRead, received.Status);
			Assert.Contains("<NumberOfUnReadPersonalMessages>1</NumberOfUnReadPersonalMessages>", Server.Send("GET", "MyMessagesStatus", null, "bo", "bo-pw").Text);
			Assert.DoesNotContain(server.Data().Message.Load(), m => m.Content.Contains("fredag"));
		}

		// A system message needs no sender: it is stored for the recipient and kept, from "System", by the one who posts it.
		[Fact]
		public void System_message_without_a_sender_is_stored()
		{
			new Rest<Permission>(server.Client(), "permission").Create(new Permission { Item = new Employee { Id = server.Anna }, OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				Rights = new RightsGroup { Name = "Systemmeddelanden", Granted = new[] { RightsAttribute.SendPersonalMessage, RightsAttribute.ReadPersonalMessage } } });
			int service = server.Data().EmployeeOID.LoadSingleOrNull(e => e.LoginName == Server.User).Id.Value;
			var anna = new MessageClient(new HttpClient(new Uri(Server.Prefix), "anna", "anna-pw"));
			anna.Create(new InternalMessage { To = new Employee { Id = Server.Id(service) }, Subject = "Driftstopp", Content = "Servern startas om i kväll.", Category = MessageCategory.SystemMessage });

			Assert.Equal("System", ((InternalMessage)anna.GetAll().Single(m => m.Subject == "Driftstopp")).From.Name.FirstName);
			Assert.Single(server.Data().Message.Load(m => m.OwnerEmployeeId == service));
		}

		[Fact]
		public void Message_query_lists_every_employee_only_to_a_user_with_message_rights()
		{
			new EmployeeClient(server.Client()).Create(new Employee { Name = new EmployeeName { FirstName = "Cilla", LastName = "Ås" }, EmployeeNumber = "1003", Login = new EmployeeLogin { LoginName = "cilla", LoginPassword = "cilla-pw" } }, Server.From2026);
			new Rest<Permission>(server.Client(), "permission").Create(new Permission { Item = new Employee { Id = server.Anna }, OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				Rights = new RightsGroup { Name = "Meddelandesändare", Granted = new[] { RightsAttribute.SendPersonalMessage } } });
			var messageQuery = new Dictionary<string, string> { { "isMessageQuery", "true" } };
			Employee[] forAnna = new EmployeeClient(new HttpClient(new Uri(Server.Prefix), "anna", "anna-pw")).GetAll(Server.From2026, null, messageQuery);
			Assert.Contains(forAnna, e => e.Name.LastName == "Ek");
			Employee[] forCilla = new EmployeeClient(new HttpClient(new Uri(Server.Prefix), "cilla", "cilla-pw")).GetAll(Server.From2026, null, messageQuery) ?? new Employee[0];
			Assert.DoesNotContain(forCilla, e => e.Name.LastName == "Ek");
		}
	}
}
