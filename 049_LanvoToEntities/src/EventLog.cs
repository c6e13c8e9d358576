/*
 * Maps TSEventLog rows and supplies query operands for them. Each row holds a creation time, the
 * creating employee's id, optional user resource, employee and employment ids, an event text of up
 * to 255 characters, and an EventType value. None of its columns is declared foreign, so there are
 * no related-object properties. Slots 0 to 8 hold only plain and converted values.
 */
using System;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities 
{
	[DataTable("TSEventLog")]
	public class EventLog : DataEntity
	{
		/// <summary>
		/// Returns the shared Op, so all EventLog instances report one operands object.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		
		public static string CName_pk { get { return "pk"; } }
		[DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }
		
		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }
		
		public static string CName_createdAt { get { return "createdAt"; } }
		/// <summary>
		/// The column type is int and the property is DateTime; the conversion is done by the
		/// converter named in the attribute.
		/// </summary>
		[DataColumn("createdAt", 2, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public DateTime CreatedAt { get { return GetConvertedValue<DateTime>(2); } set { SetConvertedValue<DateTime>(2, value); } }
		
		public static string CName_createdByEmployeeId { get { return "createdByEmployeeId"; } }
		/// <summary>
		/// A plain int column with no foreign key declared, so no related employee property exists
		/// for it.
		/// </summary>
		[DataColumn("createdByEmployeeId", 3, typeof(int))]
		public int CreatedByEmployeeId { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }
		
		public static string CName_userResourceId { get { return "userResourceId"; } }
		/// <summary>
		/// The three user ids are declared nullable, so any of them can be left null.
		/// </summary>
		[DataColumn("userResourceId", 4, typeof(int?), IsNullable = true)]
		public int? UserResourceId { get { return GetValue<int?>(4); } set { SetValue<int?>(4, value); } }
		
		public static string CName_userEmployeeId { get { return "userEmployeeId"; } }
		[DataColumn("userEmployeeId", 5, typeof(int?), IsNullable = true)]
		public int? UserEmployeeId { get { return GetValue<int?>(5); } set { SetValue<int?>(5, value); } }
		
		public static string CName_userEmploymentId { get { return "userEmploymentId"; } }
		[DataColumn("userEmploymentId", 6, typeof(int?), IsNullable = true)]
		public int? UserEmploymentId { get { return GetValue<int?>(6); } set { SetValue<int?>(6, value); } }
		
		public static string CName_event { get { return "event"; } }
		/// <summary>
		/// The column attribute declares a 255-character limit for the event text.
		/// </summary>
		[DataColumn("event", 7, typeof(string), MaxLength = 255)]
		public string Event { get { return GetValue<string>(7); } set { SetValue<string>(7, value); } }
		
		public static string CName_type { get { return "type"; } }
		/// <summary>
		/// Stored as int and converted to and from EventType by the enum converter named in the
		/// attribute.
		/// </summary>
		[DataColumn("type", 8, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<EventType>))]
		public EventType Type { get { return GetConvertedValue<EventType>(8); } set { SetConvertedValue<EventType>(8, value); } }
		
		
		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands
		{
			public Operands() : this(false)
			{
			}

			/// <summary>
			/// Used by the static Op initializer with true to mark the singleton.
			/// </summary>
			internal Operands(bool isSingleton) : base(typeof(EventLog), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EventLog), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new EventLog();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<EventLog>();
			}
			
			/// <summary>
			/// Operands cover slots 2 to 8 only; Id and RowVersion have no operand property here.
			/// </summary>
			public PropertyOperand CreatedAt { get { return GetProperty(2); } }
			public PropertyOperand CreatedByEmployeeId { get { return GetProperty(3); } }
			public PropertyOperand UserResourceId { get { return GetProperty(4); } }
			public PropertyOperand UserEmployeeId { get { return GetProperty(5); } }
			public PropertyOperand UserEmploymentId { get { return GetProperty(6); } }
			public PropertyOperand Event { get { return GetProperty(7); } }
			public PropertyOperand Type { get { return GetProperty(8); } }
			public override EntityOperands Clone()
			{
				return new EventLog.Operands(relation, source, orNull);
			}
			/// <summary>
			/// Builds the filter against a fresh copy and stores it there, leaving Op and this
			/// instance unchanged.
			/// </summary>
			public EventLog.Operands WithFilter(JoinFilter<EventLog.Operands> filter)
			{
				var clone = new EventLog.Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}

			/// <summary>
			/// The lock hint is also applied to a copy, so this instance is not modified.
			/// </summary>
			public EventLog.Operands WithLock(TableLock lockHint)
			{
				var clone = new EventLog.Operands(relation, source, orNull);
				clone.SetLockHint(lockHint);
				return clone;
			}
		}
	}
}
