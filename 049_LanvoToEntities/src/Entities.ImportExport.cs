/*
 * Maps four tables onto entity classes that share one pattern. Each class has a static singleton
 * Op whose nested Operands type describes the columns as PropertyOperands for building queries,
 * creates entities and related collections, and makes copies with a filter or a lock hint. Each
 * column property reads and writes the base row by ordinal, and that ordinal must equal the index
 * in its DataColumn attribute and in the matching GetProperty call. ImportScheduleInterval points
 * to ImportSystem and IntervalSubType through foreign-key columns. ImportSystem reaches its
 * intervals back through the same ImportSystemId column.
 */
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	/// <summary>
	/// A named outside system; the *ExternalId tables pair an entity with an id in one of these.
	/// </summary>
	[DataTable("TSExternalSystem")]
	public class ExternalSystem : DataEntity
	{
		/// <summary>
		/// The base class gets the column description of this type from the shared singleton, not
		/// from a new Operands per entity.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		/// <summary>
		/// Built through the internal constructor with isSingleton true. Query code starts from
		/// this instance.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(ExternalSystem), isSingleton) { }
			/// <summary>
			/// Builds operands reached through a relation property from a source set. orNull is
			/// stored as given, and the *OrNull accessors in these classes are the ones that pass
			/// true.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(ExternalSystem), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new ExternalSystem(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ExternalSystem>(); }
			/// <summary>
			/// Ordinal 2 matches the DataColumn index of the Name property below.
			/// </summary>
			public PropertyOperand Name { get { return base.GetProperty(2); } }
			/// <summary>
			/// Clone and the With* methods each build a new set from relation, source and orNull
			/// only. A filter or lock hint set on this instance is not part of the new one, so
			/// WithFilter followed by WithLock leaves only the lock hint.
			/// </summary>
			public override EntityOperands Clone() { return new ExternalSystem.Operands(relation, source, orNull); }
			/// <summary>
			/// The callback receives the new set, so the filter it returns is built over that
			/// copy's own properties, for example over op.Name.
			/// </summary>
			public ExternalSystem.Operands WithFilter(JoinFilter<ExternalSystem.Operands> filter) { var op = new ExternalSystem.Operands(relation, source, orNull); op.SetFilter(filter(op)); return op; }
			public ExternalSystem.Operands WithLock(TableLock lockHint) { var op = new ExternalSystem.Operands(relation, source, orNull); op.SetLockHint(lockHint); return op; }
		}

		/// <summary>
		/// The CName_ constants give each column's name as a string, equal to the first DataColumn
		/// argument.
		/// </summary>
		public const string CName_pk_externalSystem = "pk_externalSystem";
		/// <summary>
		/// Ordinal 0 is the identity key. It has no setter, so only the base row supplies its
		/// value.
		/// </summary>
		[DataColumn("pk_externalSystem", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public const string CName_rowVersion = "rowVersion";
		/// <summary>
		/// Ordinal 1 is the row version column, also read-only here.
		/// </summary>
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public const string CName_name = "name";
		/// <summary>
		/// Not marked IsNullable, with at most 500 characters.
		/// </summary>
		[DataColumn("name", 2, typeof(string), MaxLength = 500)]
		public string Name { get { return base.GetValue<string>(2); } set { base.SetValue(2, value); } }
	}

	/// <summary>
	/// A configured file export: its name, kind and the kind's settings text.
	/// </summary>
	[DataTable("TSFileExport")]
	public class FileExport : DataEntity
	{
		/// <summary>
		/// Same pattern as ExternalSystem, with three data columns at ordinals 2 to 4.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(FileExport), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(FileExport), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new FileExport(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<FileExport>(); }
			public PropertyOperand Name { get { return base.GetProperty(2); } }
			public PropertyOperand Type { get { return base.GetProperty(3); } }
			public PropertyOperand Details { get { return base.GetProperty(4); } }
			public override EntityOperands Clone() { return new FileExport.Operands(relation, source, orNull); }
			public FileExport.Operands WithFilter(JoinFilter<FileExport.Operands> filter) { var op = new FileExport.Operands(relation, source, orNull); op.SetFilter(filter(op)); return op; }
			public FileExport.Operands WithLock(TableLock lockHint) { var op = new FileExport.Operands(relation, source, orNull); op.SetLockHint(lockHint); return op; }
		}

		public const string CName_pk_fileExport = "pk_fileExport";
		[DataColumn("pk_fileExport", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public const string CName_rowVersion = "rowVersion";
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public const string CName_name = "name";
		[DataColumn("name", 2, typeof(string), MaxLength = 500)]
		public string Name { get { return base.GetValue<string>(2); } set { base.SetValue(2, value); } }

		public const string CName_type = "type";
		/// <summary>
		/// The column holds an int. GetConvertedValue and SetConvertedValue pass it through
		/// EnumEntityValueConverter&lt;ExportType&gt;, so code works with the enum while the row
		/// keeps the number.
		/// </summary>
		[DataColumn("type", 3, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<ExportType>))]
		public ExportType Type { get { return base.GetConvertedValue<ExportType>(3); } set { base.SetConvertedValue(3, value); } }

		public const string CName_details = "details";
		/// <summary>
		/// Details may be null. It is the only FileExport column marked IsNullable.
		/// </summary>
		[DataColumn("details", 4, typeof(string), IsNullable = true, MaxLength = 1073741823)]
		public string Details { get { return base.GetValue<string>(4); } set { base.SetValue(4, value); } }
	}

	/// <summary>
	/// One schedule interval an import system reports, mapped to an interval sub-type.
	/// </summary>
	[DataTable("TSImportScheduleInterval")]
	public class ImportScheduleInterval : DataEntity
	{
		/// <summary>
		/// Same pattern, with two foreign keys at ordinals 2 and 3 and the related entities reached
		/// through them.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(ImportScheduleInterval), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(ImportScheduleInterval), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new ImportScheduleInterval(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ImportScheduleInterval>(); }
			public PropertyOperand ImportSystemId { get { return base.GetProperty(2); } }
			public PropertyOperand IntervalSubTypeId { get { return base.GetProperty(3); } }
			public PropertyOperand Name { get { return base.GetProperty(4); } }
			public PropertyOperand Description { get { return base.GetProperty(5); } }
			public PropertyOperand Active { get { return base.GetProperty(6); } }
			/// <summary>
			/// Uses the foreign-key property at ordinal 2 as the relation and has no source set.
			/// This walks from an interval to its ImportSystem.
			/// </summary>
			public ImportSystem.Operands ImportSystem { get { return new ImportSystem.Operands(GetProperty(2), null, false); } }
			/// <summary>
			/// Same relation as ImportSystem, with orNull set to true.
			/// </summary>
			public ImportSystem.Operands ImportSystemOrNull { get { return new ImportSystem.Operands(GetProperty(2), null, true); } }
			/// <summary>
			/// The same walk through ordinal 3 to the IntervalSubType.
			/// </summary>
			public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(3), null, false); } }
			public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(3), null, true); } }
			public override EntityOperands Clone() { return new ImportScheduleInterval.Operands(relation, source, orNull); }
			public ImportScheduleInterval.Operands WithFilter(JoinFilter<ImportScheduleInterval.Operands> filter) { var op = new ImportScheduleInterval.Operands(relation, source, orNull); op.SetFilter(filter(op)); return op; }
			public ImportScheduleInterval.Operands WithLock(TableLock lockHint) { var op = new ImportScheduleInterval.Operands(relation, source, orNull); op.SetLockHint(lockHint); return op; }
		}

		public const string CName_pk_importScheduleInterval = "pk_importScheduleInterval";
		[DataColumn("pk_importScheduleInterval", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public const string CName_rowVersion = "rowVersion";
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public const string CName_fk_importSystem = "fk_importSystem";
		/// <summary>
		/// A required int foreign key. IsForeign and ForeignType tie it to ImportSystem, and the
		/// related properties below use the same ordinal.
		/// </summary>
		[DataColumn("fk_importSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ImportSystem))]
		public int ImportSystemId { get { return base.GetValue<int>(2); } set { base.SetValue(2, value); } }

		public const string CName_fk_intervalSubType = "fk_intervalSubType";
		[DataColumn("fk_intervalSubType", 3, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
		public int IntervalSubTypeId { get { return base.GetValue<int>(3); } set { base.SetValue(3, value); } }

		public const string CName_name = "name";
		[DataColumn("name", 4, typeof(string), MaxLength = 500)]
		public string Name { get { return base.GetValue<string>(4); } set { base.SetValue(4, value); } }

		public const string CName_description = "description";
		/// <summary>
		/// Optional, with at most 1000 characters.
		/// </summary>
		[DataColumn("description", 5, typeof(string), IsNullable = true, MaxLength = 1000)]
		public string Description { get { return base.GetValue<string>(5); } set { base.SetValue(5, value); } }

		public const string CName_active = "active";
		[DataColumn("active", 6, typeof(bool))]
		public bool Active { get { return base.GetValue<bool>(6); } set { base.SetValue(6, value); } }

		/// <summary>
		/// Hidden from the debugger's variable view, so inspecting an entity does not run this
		/// getter.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ImportSystem ImportSystem { get { return base.GetRelatedValue<ImportSystem, ImportSystem.Operands>(2); } set { base.SetRelatedValue(2, value); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntervalSubType IntervalSubType { get { return base.GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(3); } set { base.SetRelatedValue(3, value); } }
	}

	/// <summary>
	/// A configured import: the import type's uri, its options (Config) and the state it keeps between runs.
	/// </summary>
	[DataTable("TSImportSystem")]
	public class ImportSystem : DataEntity
	{
		/// <summary>
		/// Same pattern, plus a reverse relation to the intervals that point at this system.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(ImportSystem), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(ImportSystem), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new ImportSystem(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ImportSystem>(); }
			public PropertyOperand Name { get { return base.GetProperty(2); } }
			public PropertyOperand Uri { get { return base.GetProperty(3); } }
			public PropertyOperand Config { get { return base.GetProperty(4); } }
			public PropertyOperand State { get { return base.GetProperty(5); } }
			public PropertyOperand Active { get { return base.GetProperty(6); } }
			/// <summary>
			/// The reverse direction: ImportScheduleInterval operands with ImportSystemId as the
			/// relation and this set as the source. This selects the intervals whose foreign key
			/// points at these systems.
			/// </summary>
			public ImportScheduleInterval.Operands ImportScheduleIntervalByImportSystem { get { return new ImportScheduleInterval.Operands(ImportScheduleInterval.Op.ImportSystemId, this, false); } }
			public ImportScheduleInterval.Operands ImportScheduleIntervalOrNullByImportSystem { get { return new ImportScheduleInterval.Operands(ImportScheduleInterval.Op.ImportSystemId, this, true); } }
			public override EntityOperands Clone() { return new ImportSystem.Operands(relation, source, orNull); }
			public ImportSystem.Operands WithFilter(JoinFilter<ImportSystem.Operands> filter) { var op = new ImportSystem.Operands(relation, source, orNull); op.SetFilter(filter(op)); return op; }
			public ImportSystem.Operands WithLock(TableLock lockHint) { var op = new ImportSystem.Operands(relation, source, orNull); op.SetLockHint(lockHint); return op; }
		}

		public const string CName_pk_importSystem = "pk_importSystem";
		[DataColumn("pk_importSystem", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public const string CName_rowVersion = "rowVersion";
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public const string CName_name = "name";
		[DataColumn("name", 2, typeof(string), MaxLength = 500)]
		public string Name { get { return base.GetValue<string>(2); } set { base.SetValue(2, value); } }

		public const string CName_uri = "uri";
		[DataColumn("uri", 3, typeof(string), MaxLength = 1024)]
		public string Uri { get { return base.GetValue<string>(3); } set { base.SetValue(3, value); } }

		public const string CName_config = "config";
		/// <summary>
		/// Config and State below may be null and have no small length limit.
		/// </summary>
		[DataColumn("config", 4, typeof(string), IsNullable = true, MaxLength = 1073741823)]
		public string Config { get { return base.GetValue<string>(4); } set { base.SetValue(4, value); } }

		public const string CName_state = "state";
		[DataColumn("state", 5, typeof(string), IsNullable = true, MaxLength = 1073741823)]
		public string State { get { return base.GetValue<string>(5); } set { base.SetValue(5, value); } }

		public const string CName_active = "active";
		/// <summary>
		/// A required flag. Both this table and the interval table keep their own Active column.
		/// </summary>
		[DataColumn("active", 6, typeof(bool))]
		public bool Active { get { return base.GetValue<bool>(6); } set { base.SetValue(6, value); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ImportScheduleInterval> ImportScheduleIntervalByImportSystem { get { return base.GetRelatedValues<ImportScheduleInterval, ImportScheduleInterval.Operands>(ImportScheduleInterval.Op.ImportSystemId); } }
	}
}
