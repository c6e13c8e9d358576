using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;
using Database.Tests;
using LanguageClient.Classes;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using ConfigurationState = TsMasterConfig.ConfigurationState;
using Xunit;

// BocifModel.Current and 006's Global are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WpfClients.Tests
{
	/// <summary>
	/// 006 (the language tool) on the SQL Server stand-in, configured as the tool is: the shipped
	/// WebTimeServer.xml through 122's ConfigurationState, its connection string the stand-in's.
	/// </summary>
	public class LanguageClientTests
	{
		static readonly string Dir = Path.GetDirectoryName(typeof(LanguageClientTests).Assembly.Location);

		static LanguageClientTests()
		{
			// As Config.Tests' Ui: the tests run in mono's default domain (xunit.runner.json), whose setup 122's
			// component search domain copies, so it must probe this folder (the server folder), as the program's own does.
			Environment.CurrentDirectory = Dir;
			var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain, null);
			setup.ApplicationBase = Dir;
		}

		static void Configure(StandIn standIn)
		{
			using (var reader = new XmlTextReader(Path.Combine(Dir, ConfigurationState.DefaultFilename)))
				Global.Instance.MasterConfiguration = ConfigurationState.Load(reader);
			Global.Instance.MasterConfiguration.DatabaseConnectionString = standIn.ConnectionString();
		}

		static ResourceResult Resources(string domain, string language, IDictionary<string, string> texts)
		{
			var stream = new MemoryStream();
			var writer = new ResourceWriter(stream);
			foreach (var text in texts)
				writer.AddResource(text.Key, text.Value);
			writer.Generate();
			stream.Position = 0;
			return new ResourceResult { DomainId = domain, LanguageId = language, ResourceSet = new ResourceSet(stream) };
		}

		static int Sync()
		{
			var sync = new OrmSync(Global.Instance.MasterConfiguration.DatabaseConnectionString, new[] { "sv-SE", "en-GB" });
			var done = new ManualResetEvent(false);
			var log = new List<string>();
			sync.FlowChanged += (s, e) => log.Add(e.Message);
			sync.FlowComplete += (s, e) => done.Set();
			sync.SyncDatabaseAsync();
			Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
			Assert.Null(sync.LatestResult.Error);
			return sync.LatestResult.SyncCount;
		}

		[Fact]
		public void Texts_are_synced_translated_customised_exported_and_imported()
		{
			using (var standIn = new StandIn())
			{
				Configure(standIn);
				var db = new LanvoToDataContext(new MsSqlDatabase(), Global.Instance.MasterConfiguration.DatabaseConnectionString);

				// sync: the missing texts are added once, standard (not custom)
				Global.Instance.MappedResources = new List<ResourceResult>
				{
					Resources("LanvoTo.ViewModels.Texts", "sv-SE", new Dictionary<string, string> { { "Text-Inside", "Inne" }, { "Text-Hours", "{0} timmar" } }),
					Resources("LanvoTo.ViewModels.Texts", "en-GB", new Dictionary<string, string> { { "Text-Inside", "In" } }),
				};
				Assert.Equal(3, Sync());
				Assert.Equal(0, Sync());
				Assert.Equal("Inne", db.Text.Load(t => t.LanguageId == "sv-SE" & t.TextId == "Text-Inside").Single().TextValue);
				Assert.False(db.Text.Load(t => t.TextId == "Text-Inside").First().IsCustoom);

				// translate: a translation must keep the original's parameters
				var hours = SyncHelper.GetTextClonesFromDbText(db.Text.Load(t => t.LanguageId == "sv-SE" & t.TextId == "Text-Hours"), true).Single();
				hours.Translation.LanguageId = "de-DE";
				hours.Translation.TextValue = "Stunden";
				Assert.Equal("Missing parameters", TranslationHelper.IsTranslationValid(hours).Reason);
				hours.Translation.TextValue = "{0} Stunden";
				Assert.True(TranslationHelper.IsTranslationValid(hours).IsValid);
				Assert.True(TranslationHelper.SaveTranslation(db, hours, true));
				Assert.Equal("{0} Stunden", db.Text.Load(t => t.LanguageId == "de-DE").Single().TextValue);

				// custom text beside the standard one
				var inside = SyncHelper.GetTextClonesFromDbText(db.Text.Load(t => t.LanguageId == "sv-SE" & t.TextId == "Text-Inside"), false).Single();
				inside.TextValue = "På plats";
				Assert.True(TranslationHelper.IsChangedFromOriginal(db, inside));
				Assert.True(TranslationHelper.SaveCustom(db, inside, true));
				Assert.Equal(new[] { false, true }, db.Text.Load(t => t.LanguageId == "sv-SE" & t.TextId == "Text-Inside").Select(t => t.IsCustoom).OrderBy(c => c));

				// export the German texts and the custom texts, drop them, import them back
				string file = Path.Combine(Path.GetTempPath(), "webTime_" + Guid.NewGuid().ToString("N") + ".xml.gz");
				try
				{
					var texts = SyncHelper.GetTextClonesFromDbText(db.Text.Load(t => t.LanguageId == "de-DE" & t.IsCustoom == "0"), false)
						.Concat(SyncHelper.GetTextClonesFromDbText(db.Text.Load(t => t.IsCustoom == "1"), false)).ToList();
					new Exporter(texts, file, true).Run();
					db.Text.Delete(t => t.LanguageId == "de-DE");
					db.Text.Delete(t => t.IsCustoom == "1");

					var importer = new Importer(file);
					Assert.Equal(new[] { "de-DE", "sv-SE" }, importer.GetLanguages().Select(c => c.Name).OrderBy(n => n));
					var done = new ManualResetEvent(false);
					importer.FlowChanged += (s, e) => { if (e.Message.StartsWith("Import")) done.Set(); };
					importer.ImportLanguagesAsync(new List<CultureInfo> { new CultureInfo("de-DE"), new CultureInfo("sv-SE") });
					Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
				}
				finally
				{
					File.Delete(file);
				}
				Assert.Equal("{0} Stunden", db.Text.Load(t => t.LanguageId == "de-DE").Single().TextValue);
				Assert.Equal("På plats", db.Text.Load(t => t.IsCustoom == "1").Single().TextValue);
				Assert.Equal(4, db.Text.Load(t => t.IsCustoom == "0").Count());
			}
		}
	}
}
