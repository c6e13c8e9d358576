/*
 * Tests the entity layer without a running database. Context only builds the mapping, and Sql uses
 * reflection to pull from MsSqlDatabase's non-public members the SQL text and parameters it would
 * send. The tests compare generated select and insert statements, check the metadata resource
 * against the table descriptions, and cover the converters that turn DateTime, TimeSpan, DateSet
 * and dictionary values into column values. Sql depends on private member names as spelled,
 * including CommmandText and batchScope.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using DatabaseAdministrator;
using LanvoTo.Entities;
using PRITANEX.Shared.Converters;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Entities.Tests
{
	using DateSet = PRITANEX.Shared.DateSet.DateSet;

	/// <summary>The entity context over MsSqlDatabase; building it opens no connection.</summary>
	class Context : LanvoToDataContext
	{
		public Context() : base(new MsSqlDatabase(), "Data Source=localhost;Initial Catalog=TimeSystem;Integrated Security=true") { }
		/// <summary>
		/// Passes on GetMetadataStream so the tests can read the metadata resource.
		/// </summary>
		public Stream Metadata() { return GetMetadataStream(); }
		/// <summary>
		/// Yields the entity type, the first generic argument, of every context property typed
		/// DataTable&lt;,&gt;. Two tables of one entity would yield it twice, hence Distinct where
		/// it is counted.
		/// </summary>
		public IEnumerable<Type> EntityTypes()
		{
			return typeof(LanvoToDataContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DataTable<,>))
				.Select(p => p.PropertyType.GetGenericArguments()[0]);
		}
	}

	/// <summary>Reads the SQL MsSqlDatabase would send: its private QueryState renders a statement; an open batch holds prepared statements.</summary>
	static class Sql
	{
		const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		/// <summary>
		/// Calls the nested QueryState.Create with a null third argument and reads CommmandText.
		/// Create fills parameters while rendering, so callers pass an empty list and read the
		/// values afterwards.
		/// </summary>
		public static string Text(Statement statement, List<SqlParameter> parameters)
		{
			var state = typeof(MsSqlDatabase).GetNestedType("QueryState", BindingFlags.NonPublic).GetMethod("Create", new[] { typeof(Statement), typeof(List<SqlParameter>), typeof(string) })
				.Invoke(null, new object[] { statement, parameters, null });
			return (string)state.GetType().GetProperty("CommmandText").GetValue(state);
		}

		/// <summary>
		/// Renders a full select of every value column, then cuts it at " from " so that only the
		/// from, join and where part is compared.
		/// </summary>
		public static string Where(EntityOperands table, Operator predicate, List<SqlParameter> parameters)
		{
			var text = Text(new SelectStatement(table.GetValueOperands(), predicate, null, null, null), parameters);
			return text.Substring(text.IndexOf(" from "));
		}

		/// <summary>
		/// Runs load inside an open batch, then reads the static batchScope field and gets its
		/// queued command text before the batch is disposed.
		/// </summary>
		public static string Batch(Action<Context> load)
		{
			var context = new Context();
			using (context.Database.BeginBatch())
			{
				load(context);
				var scope = typeof(MsSqlDatabase).GetField("batchScope", Hidden).GetValue(null);
				return (string)scope.GetType().GetMethod("GetCommandText", Hidden).Invoke(scope, null);
			}
		}
	}

	public class EntitiesTests
	{
		/// <summary>
		/// 86400 seconds after the Unix epoch in UTC, the value the converters store for it.
		/// </summary>
		static readonly DateTime Day2 = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);

		// Jobs

		[Fact]
		public void Context_maps_each_entity_to_its_table_and_columns()
		{
			var context = new Context();
			Assert.Equal(111, context.EntityTypes().Distinct().Count());
			// GetTable for the entity's type pair must return the same instance as the property.
			Assert.Same(context.ImportScheduleInterval, context.GetTable<ImportScheduleInterval, ImportScheduleInterval.Operands>());
			// The path IntervalSubType.IntervalType adds two joins, aliased t2 for the subtype and
			// t1 for the type, and each constant becomes a parameter.
			var text = Sql.Batch(c => c.ImportScheduleInterval.Load(o => o.IntervalSubType.IntervalType.Name == "Shift" & o.ImportSystemId == 7));
			Assert.Equal("select [t0].[pk_importScheduleInterval],[t0].[rowVersion],[t0].[fk_importSystem],[t0].[fk_intervalSubType],[t0].[name],[t0].[description],[t0].[active]"
				+ " from [TSImportScheduleInterval] [t0] join [TSIntervalSubType] [t2] on [t0].[fk_intervalSubType] = [t2].[pk_IntervalSubType]"
				+ " join [TSIntervalType] [t1] on [t2].[fk_intervalType] = [t1].[pk_intervalType] where ([t1].[name] = @p0) and ([t0].[fk_importSystem] = @p1);" + Environment.NewLine, text);
		}

		[Fact]
		public void Metadata_resource_describes_the_entity_tables()
		{
			var context = new Context();
			var metadata = new Metadata(context.Metadata());
			Assert.Equal("1.65", metadata.VersionInfo.version);
			var descriptions = context.EntityTypes().Select(TableDescription.Get).ToList();
			// Both name lists are sorted, so the metadata must name exactly the mapped tables, no
			// more and no fewer.
			Assert.Equal(descriptions.Select(d => d.Name).OrderBy(n => n), metadata.Tables.Select(t => t.tableName).OrderBy(n => n));
			foreach (var d in descriptions)
			{
				var table = metadata["dbo", d.Name];
				// Columns are compared in order with "?" marking nullable ones, so a change in
				// column order or nullability fails the test.
				Assert.Equal(d.Columns.Select(c => c.Name + (c.IsNullable ? "?" : "")), table.columns.Cast<MetadataColumnData>().Select(c => c.columnName + (c.isNullable ? "?" : "")));
				// Each table's primary key must be the single key column of its description.
				Assert.Equal(d.Key.Name, table.primaryKey.columns.Single().columnName);
			}
			var fk = metadata["dbo", "TSAccountExternalId"].foreignKeyConstraints.Single(f => f.columns[0].columnName == "fk_externalSystem");
			Assert.Equal("PK_TSExternalSystem", fk.relatedUniqueConstraint.name);
		}

		[Fact]
		public void Entity_values_are_set_read_and_stored_in_column_form()
		{
			var set = new DateSetAnd(new MDay("13"), new WDay("fr"));
			var entity = new Context().NamedDateSet.New();
			entity.Name = "Friday 13";
			entity.DateSet = set;
			entity.Category = DateSetCategory.WorkDays;
			entity.IsDeleted = false;
			Assert.True(entity.IsDirty());
			// The value read back from the DateSet property must convert to the same XML as the
			// original set.
			var xml = new DateSetConverter().ConvertToEntity(set);
			Assert.Equal(xml, new DateSetConverter().ConvertToEntity(entity.DateSet));
			var p = new List<SqlParameter>();
			// The bulk insert leaves out the key column and sends rowVersion as 0 for the new row.
			Assert.Equal("insert into [TSNamedDateSet]([rowVersion],[name],[dateSet],[isDeleted],[category]) values(@p0,@p1,@p2,@p3,@p4);", Sql.Text(entity.GetStatementForBulkInsert(), p));
			Assert.Equal(new object[] { 0, "Friday 13", xml, false, (int)DateSetCategory.WorkDays }, p.Select(x => x.Value));
		}

		[Fact]
		public void History_operands_select_rows_valid_at_a_date()
		{
			var p = new List<SqlParameter>();
			// ValidAt(t) keeps rows whose from is null or <= t and whose to is null or > t; both
			// parameters are Day2, stored as 86400.
			Assert.EndsWith(" where ((([t0].[from]) is null) or ([t0].[from] <= @p0)) and ((([t0].[to]) is null) or ([t0].[to] > @p1));", Sql.Where(PlannedIntervals.Op, PlannedIntervals.Op.ValidAt(Day2), p));
			Assert.Equal(new object[] { 86400, 86400 }, p.Select(x => x.Value));
		}

		[Fact]
		public void External_id_operands_join_the_external_system()
		{
			IExternalIdentifierOperands o = AccountExternalId.Op;
			var p = new List<SqlParameter>();
			// Through the interface, ExternalSystem.Name adds a join to TSExternalSystem as t1.
			Assert.Equal(" from [TSAccountExternalId] [t0] join [TSExternalSystem] [t1] on [t0].[fk_externalSystem] = [t1].[pk_externalSystem] where ([t0].[externalId] = @p0) and ([t1].[name] = @p1);",
				Sql.Where(AccountExternalId.Op, o.ExternalId == "A1" & o.ExternalSystem.Name == "Payroll", p));
			Assert.Equal(new object[] { "A1", "Payroll" }, p.Select(x => x.Value));
		}

		// Rules and error paths

		[Fact]
		public void Partial_validity_uses_only_the_bounds_given()
		{
			var o = PlannedIntervals.Op;
			var p = new List<SqlParameter>();
			// With no bounds the predicate is @p0 = @p1 with 1 and 1, which is always true.
			Assert.EndsWith(" where @p0 = @p1;", Sql.Where(o, o.PartiallyValidDuring(null, null), p));
			Assert.Equal(new object[] { 1, 1 }, p.Select(x => x.Value));
			// With only an end given, rows pass when they have no start or start before that end.
			Assert.EndsWith(" where (([t0].[from]) is null) or ([t0].[from] < @p0);", Sql.Where(o, o.PartiallyValidDuring(null, Day2), p = new List<SqlParameter>()));
			Assert.EndsWith(" where (([t0].[to]) is null) or ([t0].[to] > @p0);", Sql.Where(o, o.PartiallyValidDuring(Day2, null), p = new List<SqlParameter>()));
			// The end bound comes first: from < Day2 + 1 day (2 * 86400) and to > Day2 (86400).
			Assert.EndsWith(" where ((([t0].[from]) is null) or ([t0].[from] < @p0)) and ((([t0].[to]) is null) or ([t0].[to] > @p1));", Sql.Where(o, o.PartiallyValidDuring(Day2, Day2.AddDays(1)), p = new List<SqlParameter>()));
			Assert.Equal(new object[] { 2 * 86400, 86400 }, p.Select(x => x.Value));
		}

		[Fact]
		public void Date_time_converter_stores_seconds_since_1970_within_int_range()
		{
			var c = new NullableDateTimeConverter();
			// Day2 stores as 86400 and reads back the same. Null reads as null, MaxValue stores as
			// null, and times before the epoch or past the signed 32-bit range of seconds throw.
			Assert.Equal(86400, c.ConvertToEntity(Day2));
			Assert.Equal(Day2, c.ConvertFromEntity(86400));
			Assert.Null(c.ConvertFromEntity(null));
			Assert.Null(c.ConvertToEntity(DateTime.MaxValue));
			Assert.Throws<ArgumentOutOfRangeException>(() => c.ConvertToEntity(new DateTime(1969, 12, 31)));
			Assert.Throws<ArgumentOutOfRangeException>(() => c.ConvertToEntity(new DateTime(2038, 1, 20)));
		}

		[Fact]
		public void Time_span_converters_store_seconds_and_differ_on_null()
		{
			// 90.7 seconds stores as 90, so the fraction is cut off rather than rounded.
			Assert.Equal(90, new TimeSpanConverter().ConvertToEntity(TimeSpan.FromSeconds(90.7)));
			// A null column reads as TimeSpan.Zero here but as null in the nullable converter.
			Assert.Equal(TimeSpan.Zero, new TimeSpanConverter().ConvertFromEntity(null));
			Assert.Null(new NullableTimeSpanConverter().ConvertFromEntity(null));
			Assert.Equal(TimeSpan.FromMinutes(2), new NullableTimeSpanConverter().ConvertFromEntity(120));
		}

		[Fact]
		public void Xml_converters_round_trip_date_sets_and_dictionaries()
		{
			var c = new DateSetConverter();
			var xml = c.ConvertToEntity(new DateSetNot(new WDay("sa,su")));
			var back = Assert.IsType<DateSetNot>(c.ConvertFromEntity(xml));
			Assert.Equal(xml, c.ConvertToEntity(back));
			// A value that is not XML text, such as an int, reads back as null.
			Assert.Null(c.ConvertFromEntity(42));
			var d = new DictionaryConverter();
			var values = new Dictionary<string, string> { { "host", "localhost" }, { "port", "10002" } };
			Assert.Equal(values, (Dictionary<string, string>)d.ConvertFromEntity(d.ConvertToEntity(values)));
			// Input that is not a dictionary gives null rather than an exception.
			Assert.Null(d.ConvertToEntity("not a dictionary"));
		}
	}
}
