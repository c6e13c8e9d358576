using System;
using System.Data.SqlClient;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Database.Tests
{
	/// <summary>
	/// 049's data context over 014's MsSqlDatabase against the stand-in started with the shipped schema.
	/// </summary>
	public class EntityTests
	{
		internal static EmploymentOID Employ(LanvoToDataContext c, string firstName)
		{
			var company = c.Company.New();
			company.Name = "Lanvo " + firstName;
			company.Save();
			var schedule = c.Schedule.New();
			schedule.Name = "Frånvaro";
			schedule.Valid = new DateSetStarting();
			schedule.IsShared = false;
			schedule.IsHidden = false;
			schedule.ScheduleModel = default(ScheduleModel);
			schedule.Save();
			var employee = c.EmployeeOID.New();
			employee.FirstName = firstName;
			employee.LastName = "Berg";
			employee.Save();
			var employmentOid = c.EmploymentOID.New();
			employmentOid.EmpId = employee.Id.Value;
			employmentOid.CompanyId = company.Id.Value;
			employmentOid.ScheduleAbsenceId = schedule.Id.Value;
			employmentOid.EmploymentNo = "E-" + firstName;
			employmentOid.Save();
			var employment = c.Employment.New();
			employment.Oid_EmploymentId = employmentOid.Id.Value;
			employment.From = new DateTime(2024, 1, 1);
			employment.WeeklyWorkingHours = 40;
			employment.IsCostCentreEnabled = false;
			employment.AutoReturnToCostCentreHome = false;
			employment.Save();
			return employmentOid;
		}

		internal static Registration Register(LanvoToDataContext c, int empId, int sourceId, DateTime time)
		{
			var r = c.Registration.New();
			r.EmpId = empId;
			r.SourceId = sourceId;
			r.Time = time;
			r.Deleted = false;
			r.Direction = default(RegistrationDirection);
			r.Save();
			return r;
		}

		internal static int Source(LanvoToDataContext c)
		{
			var source = c.RegistrationSource.New();
			source.Name = "Terminal";
			source.RegistrationSourceType = default(ReigstrationSourceType);
			source.Save();
			return source.Id.Value;
		}

		[Fact]
		public void Entities_are_created_read_updated_and_deleted_through_the_data_context()
		{
			using (var standIn = new StandIn())
			{
				var c = new LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString());
				int empId = Employ(c, "Anna").EmpId;
				Employ(c, "Bo");
				int source = Source(c);
				var day = new DateTime(2024, 3, 4);
				for (int i = 0; i < 5; i++) Register(c, empId, source, day.AddHours(7 + i));

				// filter, join through a relation, ordering, top n
				var late = c.Registration.Load(o => o.Emp.FirstName == "anna" & o.Time >= day.AddHours(9), s => s.Time.Descending(), 2, null).ToList();
				Assert.Equal(new[] { day.AddHours(11), day.AddHours(10) }, late.Select(r => r.Time));
				Assert.Equal("Bo", c.EmployeeOID.LoadSingleOrNull(o => o.LastName == "Berg" & o.FirstName != "Anna").FirstName);
				Assert.Equal(40, c.Employment.Load(o => o.Oid_Employment.Emp.FirstName == "Anna").Single().WeeklyWorkingHours);

				// update and delete in a transaction: rolled back, then committed
				using (c.Database.BeginTransaction())
				{
					Assert.Equal(5, c.Registration.Update(o => o.EmpId == empId, o => o.Deleted.Assign(true)));
				}
				Assert.Empty(c.Registration.Load(o => o.Deleted == true));
				using (c.Database.BeginTransaction())
				{
					var first = c.Registration.LoadSingleOrNullForUpdate(o => o.Time == day.AddHours(7));
					first.Deleted = true;
					first.Save();
					c.Registration.Delete(o => o.Time == day.AddHours(8));
					c.Database.Commit();
				}
				Assert.Equal(4, c.Registration.Load().Count());
				Assert.True(c.Registration.LoadSingleOrNull(o => o.Time == day.AddHours(7)).Deleted);

				// in a batch
				var all = c.Registration.Load(o => o.EmpId == empId, s => s.Time.Ascending()).ToList();
				using (c.Database.BeginBatch())
				{
					all[0].Delete();
					all[1].Time = day.AddHours(20);
					all[1].Save();
				}
				Assert.Equal(new[] { day.AddHours(10), day.AddHours(11), day.AddHours(20) }, c.Registration.Load(null, s => s.Time.Ascending()).Select(r => r.Time));

				// a unique key and a foreign key that points nowhere
				using (var connection = new SqlConnection(standIn.ConnectionString()))
				{
					connection.Open();
					new SqlCommand("ALTER TABLE [dbo].[TSCompany] ADD CONSTRAINT [UQ_TSCompany_name] UNIQUE ([name])", connection).ExecuteNonQuery();
				}
				var twin = c.Company.New();
				twin.Name = "Lanvo Anna";
				var unique = Assert.Throws<UniqueValueViolationException>(() => twin.Save());
				Assert.Contains("UQ_TSCompany_name", unique.InnerException.Message);
				var key = Assert.Throws<ForeignKeyViolationException>(() => Register(c, 999, source, day));
				Assert.Contains("\"dbo.TSEmployeeOID\"", key.InnerException.Message);
			}
		}
	}
}
