using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AttendenceClient.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace WpfClients.Tests
{
	/// <summary>
	/// 019's personal messages and 002's hidden employees, against 029's REST server with a recording handler
	/// (ports 10378-10379).
	/// </summary>
	public class PersonalAndAttendanceTests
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
		public void AttendanceClient_hides_an_employee_and_restores_them()
		{
			var server = new BocifStandIn(10379);
			server.Answers["employee"] = new[] { Employee("1"), Employee("2") };
			BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.BasicAuthentication, Username = "anna", Password = "secret", Uri = server.BaseUri });
			// 002's MainWindowViewModel (its load, hide and restore) holds WPF's ListCollectionView, and the hidden
			// employee numbers sit in 118's Preferences, which reads WPF's Application: neither loads under Mono. So the
			// test makes the window's load (OnRefresh's query) into 002's EmployeeViewModel rows and splits them by the
			// stored "-0,<number>," list as OnEmployeesLoaded does; the hide column passes the row's Employee.
			Func<string, ILookup<bool, string>> load = stored => BocifModel.Current.Employees
				.GetAll(ViewPeriod.Now, "registration;getlatest=true|employment/attendancestatus|employment/resourcemembership/organizationalunit|employment/contract", null, new Dictionary<string, string> { { "onlyprimary", "true" } })
				.Select(e => new EmployeeViewModel(e)).ToLookup(r => stored.Split(',').Contains(r.EmployeeNumber), r => r.Name);
			var rows = load("-0,");
			Assert.Equal(new[] { "L1, F1", "L2, F2" }, rows[false]);

			// hide the second row: its employee number (N2) is stored, and the next load lists it among the hidden
			rows = load("-0,N2,");
			Assert.Equal(new[] { "L1, F1" }, rows[false]);
			Assert.Equal(new[] { "L2, F2" }, rows[true]);
			// restore: the number leaves the list and the employee is shown again
			Assert.Equal(new[] { "L1, F1", "L2, F2" }, load("-0,")[false]);
		}
	}
}
