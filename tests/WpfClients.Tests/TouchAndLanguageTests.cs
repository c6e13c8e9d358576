using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using Database.Tests;
using LanguageClient.Classes;
using TsMasterConfig;
using Xunit;

namespace WpfClients.Tests
{
	/// <summary>
	/// 006's /auto start, as far as its code loads without WPF (App and SyncResultWindow are WPF classes). 120's
	/// settings (TouchSettingsViewModel) do not load under Mono: ReadSettings uses ClickOnce's ApplicationDeployment.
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
	}
}
