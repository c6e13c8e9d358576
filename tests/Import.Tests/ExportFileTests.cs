using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LanvoTo.Export.File;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace Import.Tests
{
	/// <summary>051: the employee list, Visma, iScala and LandeNia exports from given employees and project time.</summary>
	public class ExportFileTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
		readonly List<string> status = new List<string>();

		public ExportFileTests() { Directory.CreateDirectory(dir); }
		public void Dispose() { Directory.Delete(dir, true); }

		static Employee Emp(string id, string no, string first, string last)
		{
			return new Employee { Id = new[] { new Identifier { Value = id } }, EmployeeNumber = no, Signature = "S" + no, Name = new EmployeeName { FirstName = first, LastName = last } };
		}

		// Project P1 ("Bygge") with activity A1:B2 where Åsa worked 1.5 h on 3 March.
		static List<Project> ProjectTime()
		{
			var asa = Emp("7", "107", "Åsa", "Öberg");
			var time = new TimeAccountTransaction { TransactionTime = new DateTime(2026, 3, 3, 8, 0, 0), Amount = "PT1H30M" };
			var sub = new Activity { ActivityItem = new ActivityItem { Id = new[] { new Identifier { Value = "12" } }, Name = "B2", Description = "Målning" }, Amount = "PT1H30M", Employees = new[] { new EmployeeAccountTransaction(asa, new AccountTransaction[] { time }) } };
			var top = new Activity { ActivityItem = new ActivityItem { Id = new[] { new Identifier { Value = "11" } }, Name = "A1" }, Amount = "PT1H30M", SubActivities = new[] { sub }, Employees = new[] { new EmployeeAccountTransaction(asa, new AccountTransaction[] { time }) } };
			return new List<Project> { new Project { Name = "P1", Description = "Bygge", Activities = new[] { top } } };
		}

		// A stored export (as 121 keeps them): its type and its settings serialized in Details.
		static FileExport Stored(string name, ExportType type, object details)
		{
			var w = new StringWriter();
			new System.Xml.Serialization.XmlSerializer(details.GetType()).Serialize(w, details);
			return new FileExport { Name = name, Type = type, TypeSpecified = true, Details = w.ToString() };
		}

		[Fact]
		public void EachExportWritesItsFileInItsEncoding()
		{
			var from = new DateTime(2026, 3, 1); var to = new DateTime(2026, 3, 31);

			var empFile = Path.Combine(dir, "emp.txt");
			var emp = new EmployeeExport(Stored("Personal", ExportType.Employee, new EmployeeExportDetails { FileName = empFile, Start = from, End = to }));
			emp.Data = new List<Employee> { Emp("1", "101", "Åke", "Ek") };
			emp.ExportStatus += e => status.Add(e.Message);
			emp.RunExport();
			var empBytes = File.ReadAllBytes(empFile);
			Assert.Equal("101 Åke  Ek " + Environment.NewLine, new UTF8Encoding(false).GetString(empBytes));
			Assert.NotEqual(0xEF, empBytes[0]);

			var vismaFile = Path.Combine(dir, "visma.xml");
			var visma = new VismaProjektExport(Stored("Visma", ExportType.VismaProjekt, new VismaProjektExportDetails { FileName = vismaFile, Start = from, End = to, CompanyName = "Bolaget" }));
			visma.Data = ProjectTime();
			visma.ExportStatus += e => status.Add(e.Message);
			visma.RunExport();
			var visBytes = File.ReadAllBytes(vismaFile);
			Assert.Contains("encoding=\"iso-8859-1\"", Encoding.ASCII.GetString(visBytes).ToLowerInvariant());
			Assert.Contains((byte)0xC5, visBytes); // "Å" as one Latin-1 byte
			var xEmp = System.Xml.Linq.XDocument.Load(vismaFile).Descendants("Employee").Single();
			Assert.Equal("107", (string)xEmp.Attribute("EmploymentNo"));
			Assert.Equal("Åsa", (string)xEmp.Attribute("FirstName"));
			var xTime = xEmp.Descendants("Time").Single();
			Assert.Equal("P1", (string)xTime.Attribute("ProjectCode"));
			Assert.Equal("B2", (string)xTime.Attribute("ActivityCode"));
			Assert.Equal(1.5, double.Parse((string)xTime.Attribute("SumOfHours")));

			var scalaFile = Path.Combine(dir, "scala.txt");
			var scala = new ScalaExport(Stored("Scala", ExportType.Scala, new ScalaExportDetails { FileName = scalaFile, Start = from, End = to }));
			scala.Data = ProjectTime();
			scala.ExportStatus += e => status.Add(e.Message);
			scala.RunExport();
			var scalaLine = File.ReadAllLines(scalaFile, Encoding.UTF8).Single();
			Assert.StartsWith("P1          " + "B2    " + "      " + "107   " + "20260303 ", scalaLine);

			var landeFile = Path.Combine(dir, "landenia.txt");
			var lande = new LandeNiaExport(Stored("LandeNia", ExportType.LandeNia, new LandeNiaExportDetails { FileName = landeFile, Start = from, End = to }));
			lande.Data = ProjectTime();
			lande.ExportStatus += e => status.Add(e.Message);
			lande.RunExport();
			var landeBytes = File.ReadAllBytes(landeFile);
			Assert.Equal(new byte[] { 0xFF, 0xFE }, landeBytes.Take(2).ToArray());
			Assert.Contains("107", Encoding.Unicode.GetString(landeBytes));
			Assert.Equal(4, status.Count(s => s == "Export done."));
		}

		// Time booked on a sub-activity is exported though the top activity has none of its own.
		[Fact]
		public void SubActivityTimeIsExportedWithoutTimeOnTheTopActivity()
		{
			var from = new DateTime(2026, 3, 1); var to = new DateTime(2026, 3, 31);
			var projects = ProjectTime();
			projects[0].Activities[0].Employees = null;

			var scalaFile = Path.Combine(dir, "scala.txt");
			var scala = new ScalaExport(Stored("Scala", ExportType.Scala, new ScalaExportDetails { FileName = scalaFile, Start = from, End = to }));
			scala.Data = projects;
			scala.ExportStatus += e => status.Add(e.Message);
			scala.RunExport();
			Assert.StartsWith("P1          " + "B2    " + "      " + "107   " + "20260303 ", File.ReadAllLines(scalaFile, Encoding.UTF8).Single());

			var landeFile = Path.Combine(dir, "landenia.txt");
			var lande = new LandeNiaExport(Stored("LandeNia", ExportType.LandeNia, new LandeNiaExportDetails { FileName = landeFile, Start = from, End = to }));
			lande.Data = projects;
			lande.ExportStatus += e => status.Add(e.Message);
			lande.RunExport();
			Assert.Contains("107", File.ReadAllText(landeFile, Encoding.Unicode));
		}

		// A negative correction is written with its hours positive and a "-" in the sign column.
		[Fact]
		public void NegativeTimeIsExportedToScalaWithItsSign()
		{
			var projects = ProjectTime();
			((TimeAccountTransaction)projects[0].Activities[0].SubActivities[0].Employees[0].AccountTransactions[0]).Amount = "-PT1H30M";
			var scalaFile = Path.Combine(dir, "scala.txt");
			var scala = new ScalaExport(Stored("Scala", ExportType.Scala, new ScalaExportDetails { FileName = scalaFile, Start = new DateTime(2026, 3, 1), End = new DateTime(2026, 3, 31) }));
			scala.Data = projects;
			scala.RunExport();
			Assert.EndsWith("20260303-01.50", File.ReadAllLines(scalaFile, Encoding.UTF8).Single());
		}

		// Time one employee booked at the same time on two projects gives a line for each project.
		[Fact]
		public void TimeAtTheSameTimeOnTwoProjectsIsExportedForEach()
		{
			var from = new DateTime(2026, 3, 1); var to = new DateTime(2026, 3, 31);
			var projects = ProjectTime();
			var other = ProjectTime()[0];
			other.Name = "P2";
			((TimeAccountTransaction)other.Activities[0].SubActivities[0].Employees[0].AccountTransactions[0]).Amount = "PT2H";
			projects.Add(other);

			var scalaFile = Path.Combine(dir, "scala.txt");
			var scala = new ScalaExport(Stored("Scala", ExportType.Scala, new ScalaExportDetails { FileName = scalaFile, Start = from, End = to }));
			scala.Data = projects;
			scala.RunExport();
			var scalaLines = File.ReadAllLines(scalaFile, Encoding.UTF8);
			Assert.Equal(2, scalaLines.Length);
			Assert.StartsWith("P1          ", scalaLines[0]);
			Assert.EndsWith("01.50", scalaLines[0]);
			Assert.StartsWith("P2          ", scalaLines[1]);
			Assert.EndsWith("02.00", scalaLines[1]);

			var landeFile = Path.Combine(dir, "landenia.txt");
			var lande = new LandeNiaExport(Stored("LandeNia", ExportType.LandeNia, new LandeNiaExportDetails { FileName = landeFile, Start = from, End = to }));
			lande.Data = projects;
			lande.RunExport();
			var landeLines = File.ReadAllLines(landeFile, Encoding.Unicode);
			Assert.Equal(2, landeLines.Length);
			Assert.StartsWith("P1,", landeLines[0]);
			Assert.StartsWith("P2,", landeLines[1]);
		}
	}
}
