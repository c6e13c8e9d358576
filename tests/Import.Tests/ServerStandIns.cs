/*
 * Components that the server loads from this test assembly: each registers itself with the master
 * under a fixed URI during setup, but only when its parameters contain "imports". The parameter
 * after "imports" is stored in the static Folder, which all of them share. ImportSystems answers
 * every query with one active text-file import system that polls Folder and archives into its
 * "archive" subfolder. Employees logs each lookup and finds nobody, while the rest return empty
 * results. Bocif calls they do not serve throw NotSupportedException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LanvoTo.Import.TextFile;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;

namespace Import.Tests
{
	// What the import manager and the text-file plug-in find in the server beside them while the Bocif server (038) is
	// not in the build: its ImportSystem, Employee, ResourceMembership and named-period services, and 039's menu. They register only when the
	// parameters name "imports"; the second parameter is the folder the stored text-file import system polls.
	public abstract class StandIn : MarshalByRefObject, IComponentControl
	{
		/// <summary>
		/// m_name is both the URI under which the component registers and the value that the name
		/// property returns.
		/// </summary>
		readonly string m_name;
		/// <summary>
		/// Static so ImportSystems can read the folder no matter which component was set up; every
		/// setup that finds "imports" overwrites it.
		/// </summary>
		protected static string Folder;
		protected StandIn(string name) { m_name = name; }
		public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
		public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
		{
			// Without "imports" the method returns before registering, so a component loaded
			// without that parameter is never registered.
			if (Array.IndexOf(parameters, "imports") < 0) return;
			Folder = parameters[Array.IndexOf(parameters, "imports") + 1];
			// Registers this object with the master under this machine's name and m_name.
			master.registerComponent(this, Environment.MachineName, m_name);
		}
		public void start() { }
		public void secondStart() { }
		public void stop(bool forced) { }
		public string name { get { return m_name; } }
		/// <summary>
		/// A null lifetime service gives the remoted object an infinite lease, so remoting never
		/// disconnects it while the server runs.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }
	}

	// The menu the editors add their entries to (039's menu component).
	public class Menu : StandIn, PRITANEX.Shared.Items.IMenuAdmin
	{
		public Menu() : base("LanvoTo.zalnebex.se/Menu") { }
		/// <summary>
		/// Entries are accepted and dropped; the menu keeps nothing.
		/// </summary>
		public void Add(PRITANEX.Shared.Items.MenuEntry entry) { }
		public void Clear() { }
	}

	/// <summary>
	/// Only Get, GetAll and Update are virtual. By default they return null, an empty array and
	/// nothing, while Create, Delete and the other calls throw NotSupportedException.
	/// </summary>
	public abstract class BocifStandIn<T> : StandIn, IBocifService<T>
	{
		protected BocifStandIn(string name) : base(name) { }

		public virtual T Get(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod, string include) { return default(T); }
		public virtual T[] GetAll(OrganizationIdentifier organization, ViewPeriod viewPeriod, string include) { return new T[0]; }
		public System.Collections.Generic.Dictionary<Identifier, T[]> GetPerResource(OrganizationIdentifier organization, Identifier[] resourceIds, ViewPeriod viewPeriod, bool serviceAuthorization, System.Collections.Generic.Dictionary<string, string> parameters, string include) { throw new NotSupportedException(); }
		public void Create(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod) { throw new NotSupportedException(); }
		public void CreateactivityProgress(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod) { throw new NotSupportedException(); }
		public virtual void Update(OrganizationIdentifier organization, T item, string identifier, ViewPeriod viewPeriod) { }
		public void Delete(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod) { throw new NotSupportedException(); }
	}

	public class ImportSystems : BocifStandIn<ImportSystem>
	{
		public ImportSystems() : base("LanvoTo.example/Bocif/ImportSystem") { }

		// The one stored system: an active text-file import polling Folder every second.
		public static ImportSystem Stored(string folder, string archive)
		{
			var config = new TextFileImportConfiguration
			{
				FilePath = folder, FileName = "import.txt", ArchivePath = archive,
				PollInterval = XmlConvert.ToString(TimeSpan.FromSeconds(1)), PollStart = DateTime.Now, PollStartSpecified = true,
				ScheduleIntervalAttendance = "Arbete - Normal", ScheduleIntervalBreak = "Rast - rast",
			};
			var w = new StringWriter();
			// Options carries the configuration as the XML text that XmlSerializer produces.
			new XmlSerializer(typeof(TextFileImportConfiguration)).Serialize(w, config);
			// IsActiveSpecified is set true so IsActive is serialized; ImportManagerServerTests
			// sets IsActive to false to deactivate the system.
			return new ImportSystem { Id = new[] { new Identifier { Value = "5" } }, Name = "Textfil", Type = "TextFile Import", IsActive = true, IsActiveSpecified = true, Options = w.ToString() };
		}

		/// <summary>
		/// Every call builds a new object from Folder, so changes a caller makes to a returned
		/// system never show in the next answer. Get also ignores the identifier it is given.
		/// </summary>
		public override ImportSystem[] GetAll(OrganizationIdentifier organization, ViewPeriod viewPeriod, string include) { return new[] { Stored(Folder, Path.Combine(Folder, "archive")) }; }
		public override ImportSystem Get(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod, string include) { return Stored(Folder, Path.Combine(Folder, "archive")); }
	}

	public class Employees : BocifStandIn<Employee>
	{
		public Employees() : base("LanvoTo.example/Bocif/Employee") { }
		// No employee is known here: each lookup is shown, and the import skips the employee.
		public override Employee Get(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod, string include)
		{
			// ImportManagerServerTests waits for this printed line, such as "Employee lookup
			// @999", in server.Output.
			Console.WriteLine("Employee lookup " + identifier);
			return null;
		}
	}

	public class ResourceMemberships : BocifStandIn<ResourceMembership>
	{
		public ResourceMemberships() : base("LanvoTo.example/Bocif/ResourceMembership") { }
	}

	// The editors' named periods (038's INamedPeriodService): none stored.
	public class NamedPeriods : BocifStandIn<NamedPeriod>, INamedPeriodService
	{
		public NamedPeriods() : base("LanvoTo.zalnebex.se/Bocif/INamedPeriodService") { }
		/// <summary>
		/// Listing returns an empty array, while every other named-period call throws
		/// NotSupportedException.
		/// </summary>
		public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period) { return new NamedPeriod[0]; }
		public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
		public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period) { throw new NotSupportedException(); }
		public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
		public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period) { throw new NotSupportedException(); }
		public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
		public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
	}
}
