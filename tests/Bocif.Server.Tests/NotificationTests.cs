/*
 * Runs two tests against one shared fixture server. A Session opens a BOSH long-poll session at
 * the cm/ path and sends subscribe and unsubscribe notifications as XML elements. It collects the
 * ResourceChangedNotification elements the server pushes back into a list guarded by a lock.
 * Meanwhile a second client renames organizational units through the REST service, and the tests
 * check which renames come back as notifications. xUnit builds NotificationServer once for the
 * class and disposes it after the last test, so both tests work on the same two units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Server.Tests
{
	public class NotificationServer : IDisposable
	{
		/// <summary>
		/// The field initializer runs before the constructor body, so the server already exists
		/// when the constructor creates the units on it.
		/// </summary>
		public readonly TestServer Server = new TestServer(10322, 10323, "100;Tidregistrering/Personregister");
		public readonly OrganizationalUnit Lager, Kontor;

		public NotificationServer()
		{
			Lager = Server.CreateUnit("Lager");
			Kontor = Server.CreateUnit("Kontor");
		}

		public void Dispose() { Server.Dispose(); }
	}

	/// <summary>A BOSH session (028's BoshClient) at the server's cm/ while another client changes resources over REST.</summary>
	public class NotificationTests : IClassFixture<NotificationServer>
	{
		readonly NotificationServer s;
		public NotificationTests(NotificationServer s) { this.s = s; }

		sealed class Session : IDisposable
		{
			public readonly BoshClient Bosh;
			readonly List<ResourceChangedNotification> received = new List<ResourceChangedNotification>();
			/// <summary>
			/// Set by the Connected handler so the constructor can block until the session exists;
			/// a ManualResetEvent stays set, so a Connected raised before the wait still counts.
			/// </summary>
			readonly ManualResetEvent connected = new ManualResetEvent(false);

			public Session(string prefix)
			{
				Bosh = new BoshClient(new Uri(prefix), TestServer.User, TestServer.Password) { Wait = TimeSpan.FromSeconds(5) };
				Bosh.Connected += (o, e) => connected.Set();
				// Runs on the client's receive thread. Elements that are not resource change
				// notifications are skipped, and each parsed one is added under the lock. PulseAll
				// then wakes any WaitFor blocked on the same list.
				Bosh.MessageRecived += (o, e) =>
				{
					foreach (XmlElement element in e.GetData())
					{
						ResourceChangedNotification n;
						if (ResourceChangedNotification.TryParse(element, out n))
							lock (received) { received.Add(n); Monitor.PulseAll(received); }
					}
				};
				Bosh.Connect(new Uri("cm/", UriKind.Relative));
				// Waits up to twenty seconds, so the test fails here with a clear message when no
				// session starts.
				Assert.True(connected.WaitOne(20000), "no BOSH session");
			}

			public void Send(string type, string resource, string id)
			{
				Bosh.SendMessage(new[] { new ResourceChangedNotification { Type = type, Resource = resource, Identifier = id }.ToXmlElement() });
				// The pause leaves the server time to act on the message before the test's next
				// step, such as a rename that the subscription must already cover.
				Thread.Sleep(1500);
			}

			// The first message for resource/id within the time, or null.
			public ResourceChangedNotification WaitFor(string resource, string id, int milliseconds)
			{
				// Checks the list under the lock, and otherwise waits on the same object the
				// receive handler pulses, for the remaining time only. Monitor.Wait releases the
				// lock while waiting so the handler can add. Because it searches everything ever
				// received, a notification that arrived before the call is found too. With 20000
				// and no match it returns null after about twenty seconds.
				DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
				lock (received)
					for (;;)
					{
						var n = received.FirstOrDefault(r => r.Resource == resource && r.Identifier == id);
						if (n != null || DateTime.Now >= end) return n;
						Monitor.Wait(received, end - DateTime.Now);
					}
			}

			public void Dispose() { Bosh.Dispose(); }
		}

		void Rename(OrganizationalUnit unit, string name)
		{
			// Sends only the id and the new name, keyed by the unit's first id value, with the
			// Since2026 view period.
			new OrganizationalUnitClient(s.Server.Service).Update(new OrganizationalUnit { Id = unit.Id, Name = name }, unit.Id[0].Value, TestServer.Since2026);
		}

		[Fact]
		public void SubscriberReceivesTheUpdateAnotherClientMakes()
		{
			using (var session = new Session(s.Server.Prefix))
			{
				session.Send("subscribe", "OrganizationalUnit", s.Lager.Id[0].Value);
				Rename(s.Lager, "Lager 2");

				var update = session.WaitFor("OrganizationalUnit", s.Lager.Id[0].Value, 20000);
				Assert.NotNull(update);
				Assert.Equal("Update", update.Type);
			}
		}

		[Fact]
		public void NoMessageForAnotherResourceOrAfterUnsubscribing()
		{
			using (var session = new Session(s.Server.Prefix))
			{
				session.Send("subscribe", "OrganizationalUnit", s.Kontor.Id[0].Value);
				session.Send("unsubscribe", "OrganizationalUnit", s.Kontor.Id[0].Value);
				session.Send("subscribe", "OrganizationalUnit", s.Lager.Id[0].Value);
				// Kontor was unsubscribed before its rename, so only the Lager rename may arrive.
				// The long Lager wait runs first, so the short Kontor wait starts after
				// notifications have had time to come in.
				Rename(s.Kontor, "Kontor 2");
				Rename(s.Lager, "Lager 3");

				Assert.NotNull(session.WaitFor("OrganizationalUnit", s.Lager.Id[0].Value, 20000));
				Assert.Null(session.WaitFor("OrganizationalUnit", s.Kontor.Id[0].Value, 2000));
			}
		}
	}
}
