/*
 * Maps a TSResultingIntervals row to an entity with an identity key, a row version, from and to
 * times, an optional length, and three non-nullable foreign keys to IntervalSubType, Workpass and
 * DefaultIntervalSubType. The time columns pass through converters, so the properties expose
 * DateTime and TimeSpan while the column attributes declare int. The nested Operands also
 * implements IHistoryOperands and offers column operands and parent hops by the same slot indexes
 * the entity accessors use. The shared Op is what GetOperands returns.
 */
namespace LanvoTo.Entities
{
	using System;
	using System.Data;
	using PRITANEX.Shared.Orm;
	using PRITANEX.Shared.Converters;
	
	[DataTable("TSResultingIntervals")]
	public class ResultingIntervals : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}
		
		public static readonly ResultingIntervals.Operands Op = new ResultingIntervals.Operands(true);

		/// <summary>
		/// Besides EntityOperands it declares IHistoryOperands. Its copies are made by Clone,
		/// WithFilter and WithLock from relation, source and orNull, so Op itself stays unchanged.
		/// </summary>
		public class Operands : EntityOperands, IHistoryOperands
		{
			public Operands() : this(false) { }

			internal Operands(bool isSingleton) : base(typeof(ResultingIntervals), isSingleton) { }

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(ResultingIntervals), relation, source, orNull) { }

			public override DataEntity CreateEntity()
			{
				return new ResultingIntervals();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ResultingIntervals>();
			}

			/// <summary>
			/// Slots 2 to 7 line up with the DataColumn ordinals below, and the parent hops reuse
			/// slots 5, 6 and 7, so they must move together if a column is renumbered.
			/// </summary>
			public PropertyOperand From { get { return GetProperty(2); } }
			public PropertyOperand To { get { return GetProperty(3); } }
			public PropertyOperand Length { get { return GetProperty(4); } }
			public PropertyOperand IntervalSubTypeId { get { return GetProperty(5); } }
			public PropertyOperand WorkPassId { get { return GetProperty(6); } }
			public PropertyOperand DefaultIntervalSubTypeId { get { return GetProperty(7); } }

			/// <summary>
			/// Parent hops pass this table's own column as the relation with no source, and the
			/// OrNull twin passes true for orNull.
			/// </summary>
			public DefaultIntervalSubType.Operands DefaultIntervalSubType { get { return new DefaultIntervalSubType.Operands(GetProperty(7), null, false); } }

			public DefaultIntervalSubType.Operands DefaultIntervalSubTypeOrNull { get { return new DefaultIntervalSubType.Operands(GetProperty(7), null, true); } }

			public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(5), null, false); } }

			public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(5), null, true); } }

			public Workpass.Operands WorkPass { get { return new Workpass.Operands(GetProperty(6), null, false); } }

			public Workpass.Operands WorkPassOrNull { get { return new Workpass.Operands(GetProperty(6), null, true); } }


			public override EntityOperands Clone()
			{
				return new ResultingIntervals.Operands(relation, source, orNull);
			}

			/// <summary>
			/// The filter delegate builds on the fresh copy, and only the copy receives the
			/// resulting filter.
			/// </summary>
			public ResultingIntervals.Operands WithFilter(JoinFilter<ResultingIntervals.Operands> filter)
			{
				var operands = new ResultingIntervals.Operands(relation, source, orNull);
				operands.SetFilter(filter(operands));
				return operands;
			}

			public ResultingIntervals.Operands WithLock(TableLock lockHint)
			{
				var operands = new ResultingIntervals.Operands(relation, source, orNull);
				operands.SetLockHint(lockHint);
				return operands;
			}
		}

		public static string CName_pk_resultingIntervals { get { return "pk_resultingIntervals"; } }
		
		[DataColumn("pk_resultingIntervals", 0, typeof(Nullable<Int32>), IsIdentity = true)]
		public override Nullable<Int32> Id
		{
			get { return GetValue<Nullable<Int32>>(0); }
		}
		
		public static string CName_rowVersion { get { return "rowVersion"; } }
		
		[DataColumn("rowVersion", 1, typeof(Nullable<Int32>), IsRowVersion = true)]
		public override Nullable<Int32> RowVersion
		{
			get { return GetValue<Nullable<Int32>>(1); }
		}
		
		public static string CName_from { get { return "from"; } }
		
		/// <summary>
		/// The column type is int but the property is DateTime. NullableDateTimeConverter
		/// translates between them on each GetConvertedValue and SetConvertedValue call, so the
		/// stored form is decided by the converter, not by this class.
		/// </summary>
		[DataColumn("from", 2, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
		public DateTime From
		{
			get { return GetConvertedValue<DateTime>(2);  }
			set { SetConvertedValue<DateTime>(2, value); }
		}
		
		public static string CName_to { get { return "to"; } }
		
		[DataColumn("to", 3, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
		public DateTime To
		{
			get { return GetConvertedValue<DateTime>(3);  }
			set { SetConvertedValue<DateTime>(3, value); }
		}
		
		public static string CName_length { get { return "length"; } }
		
		/// <summary>
		/// Unlike From and To, Length allows null in both the column and the property, and it is
		/// translated through NullableTimeSpanConverter.
		/// </summary>
		[DataColumn("length", 4, typeof(Nullable<Int32>), IsNullable = true, ValueConverterType = typeof(NullableTimeSpanConverter))]
		public Nullable<TimeSpan> Length
		{
			get { return GetConvertedValue<Nullable<TimeSpan>>(4);  }
			set { SetConvertedValue<Nullable<TimeSpan>>(4, value); }
		}
		
		public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }
		
		/// <summary>
		/// All three foreign keys are plain int with no IsNullable, so none of them can be read
		/// back as missing.
		/// </summary>
		[DataColumn("fk_intervalSubType", 5, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
		public int IntervalSubTypeId
		{
			get { return GetValue<int>(5); }
			set { SetValue<int>(5, value); }
		}
		
		public static string CName_fk_workPass { get { return "fk_workPass"; } }
		
		[DataColumn("fk_workPass", 6, typeof(int), IsForeign = true, ForeignType = typeof(Workpass))]
		public int WorkPassId
		{
			get { return GetValue<int>(6); }
			set { SetValue<int>(6, value); }
		}
		
		public static string CName_fk_defaultIntervalSubType { get { return "fk_defaultIntervalSubType"; } }
		
		[DataColumn("fk_defaultIntervalSubType", 7, typeof(int), IsForeign = true, ForeignType = typeof(DefaultIntervalSubType))]
		public int DefaultIntervalSubTypeId
		{
			get { return GetValue<int>(7); }
			set { SetValue<int>(7, value); }
		}
		
		/// <summary>
		/// Each navigation shares its slot with the matching id property: slot 7 with
		/// DefaultIntervalSubTypeId, slot 5 with IntervalSubTypeId and slot 6 with WorkPassId.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public DefaultIntervalSubType DefaultIntervalSubType
		{
			get { return GetRelatedValue<DefaultIntervalSubType, DefaultIntervalSubType.Operands>(7); }
			set { SetRelatedValue<DefaultIntervalSubType>(7, value); }
		}
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IntervalSubType IntervalSubType
		{
			get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(5); }
			set { SetRelatedValue<IntervalSubType>(5, value); }
		}
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Workpass WorkPass
		{
			get { return GetRelatedValue<Workpass, Workpass.Operands>(6); }
			set { SetRelatedValue<Workpass>(6, value); }
		}
	}
}
