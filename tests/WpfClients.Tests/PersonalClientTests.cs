using System;
using System.Linq;
using System.Threading;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace WpfClients.Tests
{
	/// <summary>
	/// 019's personal messages and day view, against 029's REST server with a recording handler (ports 10378, 10379).
	/// </summary>
	public class PersonalClientTests
	{
		static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 300 && !done(); i++)
				Thread.Sleep(100);
			Assert.True(done());
		}

		static Employee Employee(string id)
		{
			return new Employee { Id = new[] { new Identifier { Value = id } }, EmployeeNumber = "N" + id, Name = new EmployeeName("F" + id, "", "L" + id), Employments = new[] { new Employment() } };
		}

		[Fact]
		public void PersonalClient_opens_a_conversation_from_the_unread_count_and_sends_a_reply()
		{
			var server = new BocifStandIn(10378);
			server.Answers["employee"] = Employee("1");
			server.Answers["permissioncheck"] = new PermissionCheck[0];
			server.Answers["mymessagesstatus"] = new[] { new MyMessagesStatus { NumberOfUnReadPersonalMessages = 1 } };
			server.Answers["message"] = new Message[] { new InternalMessage { MessageId = new Identifier { Value = "5" }, From = Employee("2"), To = Employee("1"), Subject = "Fika?", Content = "Kl 15", Status = MessageStatus.UnRead, Category = MessageCategory.Personal } };
			BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.BasicAuthentication, Username = "anna", Password = "secret", Uri = server.BaseUri });
			// as 019's PersonalClientViewModel on sign-in: the global model, then the message bar with the unread count
			GlobalViewModel.Init();
			var bar = new MessageControlViewModel(new ViewModel(), false);
			Wait(() => bar.UnreadMessages == 1);

			bar.OpenPersonalMessagesCommand.Execute(null);
			var messages = bar.PersonalMessages;
			Wait(() => messages.Conversations != null);
			var conversation = messages.Conversations.Single();
			Assert.Equal("L2, F2", conversation.OtherPart.Name);
			messages.ShowSelectedConversationCommand.Execute(conversation);
			Assert.Equal("Kl 15", messages.SelectedConversationMessages.Single().Content);
			messages.ReplyMessageViewModel.Content = "Gärna";
			messages.SendReplyMessageCommand.Execute(null);

			Wait(() => server.Received.OfType<InternalMessage>().Any());
			var reply = server.Received.OfType<InternalMessage>().Single();
			Assert.Equal(new[] { "1", "2", "Gärna" }, new[] { reply.From.Id[0].Value, reply.To.Id[0].Value, reply.Content });
			// opening the conversation marked the received message read on the server
			Wait(() => server.Requests.Contains("PUT message/5"));
			Assert.Equal(MessageStatus.Read, server.Received.OfType<Message>().First(m => !(m is InternalMessage)).Status);
		}

		[Fact]
		public void PersonalWorkday_of_an_employee_without_membership_shows_no_data_without_error()
		{
			var server = new BocifStandIn(10379);
			BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.BasicAuthentication, Username = "anna", Password = "secret", Uri = server.BaseUri }).EnableNotifications();
			var employee = Employee("1");
			employee.Employments[0].Id = new[] { new Identifier { Value = "3" } };
			var day = new LanvoTo.WebTime.PersonalClient.PersonalWorkdayViewModel(new ViewModel(), false, employee);
			Wait(() => !day.IsBusy);
			Assert.Null(day.Exception);
			Assert.False(day.HasAny);
		}
	}
}
