/*
 * Connects to a remote service host over .NET Remoting and hands out cached proxies for its
 * business services. The constructor stores the credentials in the shared identity provider,
 * rebuilds the process-wide TCP client channel, and then gets a resolver proxy that maps relative
 * service names to full URIs. Every service getter goes through GetObject, which resolves a name
 * once and caches its proxy. The organization list is fetched eagerly, so a host that cannot be
 * reached makes construction itself throw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Security;
using LanvoTo.Bocif;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using PRITANEX.Shared.Remoting;
using System.Net.Security;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.DataModels
{
	public class BocifRemotingModel : BocifModel
	{
		/// <summary>
		/// Proxy to the host's resolver; GetObject asks it for the full URI of each service it has
		/// not cached yet.
		/// </summary>
		private IComponentUriResolver uriResolver;
		/// <summary>
		/// Cache of proxies keyed only by relative URI, so a name is resolved through the resolver
		/// just once per model.
		/// </summary>
		private Dictionary<string, object> services = new Dictionary<string, object>();
		/// <summary>
		/// Snapshot fetched in the constructor; Organizations returns it as is and never refreshes
		/// it.
		/// </summary>
		private Organization[] organizations;

		/// <summary>
		/// Static, so all instances share one identity, and constructing another model replaces the
		/// credentials every registered channel sends.
		/// </summary>
		static RemotingIdentityProvider identityProvider = new RemotingIdentityProvider();

		internal BocifRemotingModel(BocifModelSettings settings) : base(settings)
		{
			// A "tcps" scheme selects a secure channel; any other scheme registers a plain one.
			var isDomain = Settings.Uri.Scheme == "tcps";

			// The identity must be stored before the channel is built, because the authenticated
			// sink asks this provider for credentials on each call.
			identityProvider.SetIdentity(settings);
			ConfigureRemoting(isDomain);

			Uri baseUri = new Uri("tcp://" + Settings.Uri.Host + ":" + Settings.Uri.Port);
			uriResolver = (IComponentUriResolver)Activator.GetObject(
				typeof(IComponentUriResolver),
				new Uri(baseUri, "LanvoTo.zalnebex.se/ComponentUriResolver").ToString()
			);

			// This is the first real round trip: it resolves and caches the organization service,
			// then loads the organizations.
			organizations =
				GetOrganizationService().GetOrganizations(new ViewPeriod(DateTime.MinValue, false, DateTime.MinValue, false));
		}

		private void ConfigureRemoting(bool isDomain)
		{
			// Remove all channels
			foreach (var channel in ChannelServices.RegisteredChannels)
				ChannelServices.UnregisterChannel(channel);

			IDictionary clientAttribs = new Hashtable();
			clientAttribs["identityProvider"] = identityProvider;
			var sinkProvider = new AuthenticatedClientSinkProvider(clientAttribs, null);

			IDictionary formatterAttribs = new Hashtable();
			var formatterSink = new BinaryClientFormatterSinkProvider(formatterAttribs, null);
			// Outgoing calls are first serialized by the binary formatter and then passed to the
			// authenticated sink, which attaches the identity.
			formatterSink.Next = sinkProvider;

			IDictionary channelAttribs = new Hashtable();
			channelAttribs["secure"] = isDomain;
			if (isDomain)
				channelAttribs["protectionLevel"] = ProtectionLevel.Sign;

			var tcpChannel = new TcpChannel(channelAttribs, formatterSink, null);
			ChannelServices.RegisterChannel(tcpChannel, isDomain);
		}

		public T GetObject<T>(string relativeUri)
		{
			object service;

			if (!services.TryGetValue(relativeUri, out service))
			{
				// A null answer from the resolver throws below and caches nothing, so a later call
				// asks the resolver again.
				string resourceUri = uriResolver.GetUri(relativeUri);
				if (resourceUri == null)
					throw new ArgumentException(String.Format("The specified service ({0}) is not available.", relativeUri));

				// The type T is not part of the key, so a later call that uses the same name with
				// a different T casts the cached proxy to that type.
				services[relativeUri] = service = Activator.GetObject(typeof(T), resourceUri);
			}

			return (T)service;
		}

		public override IEnumerable<Organization> Organizations
		{
			get { return organizations; }
		}

		private class RemotingIdentityProvider : IIdentityProvider
		{
			private BocifModelSettings settings;

			public void SetIdentity(BocifModelSettings settings)
			{
				this.settings = settings;

				// Raising IdentityChanged tells subscribers that the credentials were replaced.
				if (go != null)
					go(this, EventArgs.Empty);
			}

			public AuthenticationIdentity GetIdentity()
			{
				// Builds a new identity on each call from the most recently set settings, so a
				// changed password applies to the next message.
				return new AuthenticationIdentity(settings.Username, settings.Password);
			}

			private EventHandler go;
			public event EventHandler IdentityChanged
			{
				add { go += value; }
				remove { go -= value; }
			}
		}

		public override IOrganizationService GetOrganizationService()
		{
			return GetObject<IOrganizationService>("LanvoTo.zalnebex.se/Bocif/IOrganizationService");
		}

		public override IOrganizationalUnitService GetOrganizationalUnitService()
		{
			return GetObject<IOrganizationalUnitService>("LanvoTo.zalnebex.se/Bocif/IOrganizationalUnitService");
		}

		public override IEmployeeService GetEmployeeService()
		{
			return GetObject<IEmployeeService>("LanvoTo.zalnebex.se/Bocif/IEmployeeService");
		}

		public override ISubsidiaryService GetSubsidiaryService()
		{
			return GetObject<ISubsidiaryService>("LanvoTo.zalnebex.se/Bocif/ISubsidiaryService");
		}

		public override IResourceMembershipService GetResourceMembershipService()
		{
			return GetObject<IResourceMembershipService>("LanvoTo.zalnebex.se/Bocif/IResourceMembershipService");
		}

		public override ISalaryPeriodService GetSalaryPeriodService()
		{
			return GetObject<ISalaryPeriodService>("LanvoTo.zalnebex.se/Bocif/ISalaryPeriodService");
		}

		public override IContractService GetContractService()
		{
			return GetObject<IContractService>("LanvoTo.zalnebex.se/Bocif/IContractService");
		}

		public override IRegistrationService GetRegistrationService()
		{
			return GetObject<IRegistrationService>("LanvoTo.zalnebex.se/Bocif/IRegistrationService");
		}

		public override IEmploymentService GetEmploymentService()
		{
			return GetObject<IEmploymentService>("LanvoTo.zalnebex.se/Bocif/IEmploymentService");
		}

		public override IWorkdayIntervalAdministrationService GetWorkdayIntervalAdministrationService()
		{
			return GetObject<IWorkdayIntervalAdministrationService>("LanvoTo.zalnebex.se/Bocif/IWorkdayIntervalAdministrationService");
		}

		public override IAlertService GetAlertService()
		{
			return GetObject<IAlertService>("LanvoTo.zalnebex.se/Bocif/IAlertService");
		}

		public override IPlannedScheduleService GetPlannedScheduleService()
		{
			return GetObject<IPlannedScheduleService>("LanvoTo.zalnebex.se/Bocif/IPlannedScheduleService");
		}

		public override IReportService GetReportService()
		{
			return GetObject<IReportService>("LanvoTo.zalnebex.se/Bocif/IReportService");
		}

		public override ISearchService GetSearchService()
		{
			return GetObject<ISearchService>("LanvoTo.zalnebex.se/Bocif/ISearchService");
		}

		public override INamedPeriodService GetNamedPeriodService()
		{
			return GetObject<INamedPeriodService>("LanvoTo.zalnebex.se/Bocif/INamedPeriodService");
		}

		public override IAccountGroupService GetAccountGroupService()
		{
			return GetObject<IAccountGroupService>("LanvoTo.zalnebex.se/Bocif/IAccountGroupService");
		}

		public override IRightsGroupService GetRightsGroupService()
		{
			return GetObject<IRightsGroupService>("LanvoTo.zalnebex.se/Bocif/IRightsGroupService");
		}
	}
}
