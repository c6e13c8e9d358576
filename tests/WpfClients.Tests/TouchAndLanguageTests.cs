using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Database.Tests;
using LanguageClient.Classes;
using LanvoTo.WebTime.Bocif;
using TsMasterConfig;
using WebTimeTouch;
using Xunit;

namespace WpfClients.Tests
{
	/// <summary>
	/// 006's /auto start, as far as its code loads without WPF (App and SyncResultWindow are WPF classes). 120's
	/// settings (TouchSettingsViewModel) do not load under Mono: ReadSettings uses ClickOnce's ApplicationDeployment.
	/// Its planning screens are built from an employment alone.
	/// </summary>
	public class TouchAndLanguageTests
	{
		// The server folder as working directory and application base, as LanguageClientTests sets them.
		static TouchAndLanguageTests()
		{
			RuntimeHelpers.RunClassConstructor(typeof(LanguageClientTests).TypeHandle);
		}

		[Fact]
		public void Auto_sync_reads_the_configuration_loaded_at_startup()
		{
			using (var standIn = new StandIn())
			{
				// App.OnStartup: WebTimeServer.xml from the working directory, now before /auto opens SyncResultWindow.
				using (var reader = new XmlTextReader(ConfigurationState.DefaultFilename))
					Global.Instance.MasterConfiguration = ConfigurationState.Load(reader);
				Global.Instance.MasterConfiguration.DatabaseConnectionString = standIn.ConnectionString();

				// SyncResultWindow: the mapper over the program's assemblies, then the sync, which reads the configured database.
				var mapper = new ResourceMapper(Path.GetDirectoryName(typeof(Global).Assembly.Location), new[] { "sv-SE", "en-GB" });
				var sync = new OrmSync(Global.Instance.MasterConfiguration.DatabaseConnectionString, new[] { "sv-SE", "en-GB" });
				var done = new ManualResetEvent(false);
				mapper.FlowComplete += (s, e) => { Global.Instance.MappedResources = mapper.MappedResources; sync.SyncDatabaseAsync(); };
				sync.FlowComplete += (s, e) => done.Set();
				mapper.RunMapperAsync();
				Assert.True(done.WaitOne(TimeSpan.FromSeconds(120)));
				Assert.Null(sync.LatestResult.Error);
			}
		}

		// 120's planning screens list their reasons from a contract that also holds a reason without a group
		// (TouchViewModel's constructor reads the settings, so the screens get an unconstructed one).
		[Fact]
		public void Planning_screens_list_their_reasons_beside_a_reason_without_group()
		{
			var substitution = new RegistrationReasonGroup { Function = RegistrationReasonGroupFunction.ScheduleSubstitution, FunctionSpecified = true, Reason = new[] {
				new RegistrationReason { Text = "Byte", Usage = RegistrationUsage.TerminalAndManual, UsageSpecified = true,
					SubstitutionSchedule = new ScheduleCollection(new SeasonalSchedule { Id = new[] { new Identifier { Value = "7" } } }) } } };
			var planning = new RegistrationReasonGroup { Function = RegistrationReasonGroupFunction.SchedulePlanning, FunctionSpecified = true, Reason = new[] {
				new RegistrationReason { Usage = RegistrationUsage.TerminalAndManual, UsageSpecified = true, PlanningSchedule = new ScheduleIntervalType { Name = "Ledig" } } } };
			var employment = new Employment { Contract = new Contract { RegistrationReasons = new[] {
				new ContractReasonGroup(), new ContractReasonGroup { ReasonGroup = substitution }, new ContractReasonGroup { ReasonGroup = planning } } } };
			var touch = (TouchViewModel)FormatterServices.GetUninitializedObject(typeof(TouchViewModel));

			Assert.Equal("Byte", new PlanScheduleViewModel(employment, touch).IntervalTypes.Single().Name);
			Assert.Equal("Ledig", new PlanAbsenceViewModel(employment, touch).IntervalTypes.Single().Name);
		}

		// A later day picked for the schedule change's start keeps the hour and minute already set, as its end does.
		[Fact]
		public void Schedule_start_keeps_its_time_of_day_on_a_later_day()
		{
			var touch = (TouchViewModel)FormatterServices.GetUninitializedObject(typeof(TouchViewModel));
			var model = new PlanScheduleViewModel(new Employment(), touch) { StartTime = DateTime.Today.AddHours(14.5) };
			model.StartTime = DateTime.Today.AddDays(3);
			Assert.Equal(DateTime.Today.AddDays(3).AddHours(14.5), model.StartTime);
		}
	}
}
