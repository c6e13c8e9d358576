/*
 * Maps TSDefaultIntervalSubType and links it to four entities that each carry a
 * DefaultIntervalSubTypeId operand: RalnerelIntervalRule, PlannedIntervals, ResultingIntervals and
 * ScheduleEntry. Each link appears twice: once as a related collection on the entity, and once as
 * a pair of Operands join properties, one passing orNull false and one passing true. Column
 * properties read and write slots by the ordinal in their attributes. WithFilter and WithLock
 * return fresh copies instead of changing the operands they are called on.
 */
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.Entities
{
	[DataTableAttribute("TSDefaultIntervalSubType")]
	public class DefaultIntervalSubType : DataEntity 
	{
		protected override EntityOperands GetOperands() { return Op; }

		public static string CName_pk_defaultIntervalSubType { get { return "pk_defaultIntervalSubType"; } }
		/// <summary>
		/// The key column is named pk_defaultIntervalSubType rather than pk. This changes only the
		/// CName and the attribute; the slot is still 0, so Id reads it the same way other entities
		/// read pk.
		/// </summary>
		[DataColumnAttribute("pk_defaultIntervalSubType", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		public static string CName_name { get { return "name"; } }
		[DataColumnAttribute("name", 2, typeof(string), MaxLength = 50)]
		public string Name
		{
			get { return GetValue<string>(2); }
			set { SetValue<string>(2, value); }
		}

		/// <summary>
		/// DebuggerBrowsable Never hides these collection properties from debugger variable
		/// windows, so inspecting an entity does not run their lookups.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<RalnerelIntervalRule> RalnerelIntervalRuleByDefaultIntervalSubType 
		{ 
			get 
			{ 
				// Each of the four collection getters passes the other entity's
				// DefaultIntervalSubTypeId operand. A renamed key on any of those entities has to
				// change here and in the matching Operands pair below.
				return GetRelatedValues<RalnerelIntervalRule,RalnerelIntervalRule.Operands>(RalnerelIntervalRule.Op.DefaultIntervalSubTypeId);
			} 
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervals> PlannedIntervalsByDefaultIntervalSubType 
		{ 
			get 
			{ 
				return GetRelatedValues<PlannedIntervals,PlannedIntervals.Operands>(PlannedIntervals.Op.DefaultIntervalSubTypeId);
			} 
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ResultingIntervals> ResultingIntervalsByDefaultIntervalSubType 
		{ 
			get 
			{ 
				return GetRelatedValues<ResultingIntervals,ResultingIntervals.Operands>(ResultingIntervals.Op.DefaultIntervalSubTypeId);
			} 
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ScheduleEntry> ScheduleEntryByDefaultIntervalSubType 
		{ 
			get 
			{ 
				return GetRelatedValues<ScheduleEntry,ScheduleEntry.Operands>(ScheduleEntry.Op.DefaultIntervalSubTypeId);
			} 
		}

		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands 
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(DefaultIntervalSubType), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(DefaultIntervalSubType), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new DefaultIntervalSubType(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<DefaultIntervalSubType>(); }

			public PropertyOperand Name { get { return GetProperty(2); } }

			public RalnerelIntervalRule.Operands RalnerelIntervalRuleByDefaultIntervalSubType
			{
				// Passing this as the source links the new RalnerelIntervalRule operands back to
				// this instance. The other three pairs below follow the same pattern with their
				// own entity's key operand.
				get { return new RalnerelIntervalRule.Operands(RalnerelIntervalRule.Op.DefaultIntervalSubTypeId, this, false); }
			}
			public RalnerelIntervalRule.Operands RalnerelIntervalRuleOrNullByDefaultIntervalSubType
			{
				get { return new RalnerelIntervalRule.Operands(RalnerelIntervalRule.Op.DefaultIntervalSubTypeId, this, true); }
			}
			public PlannedIntervals.Operands PlannedIntervalsByDefaultIntervalSubType
			{
				get { return new PlannedIntervals.Operands(PlannedIntervals.Op.DefaultIntervalSubTypeId, this, false); }
			}
			public PlannedIntervals.Operands PlannedIntervalsOrNullByDefaultIntervalSubType
			{
				get { return new PlannedIntervals.Operands(PlannedIntervals.Op.DefaultIntervalSubTypeId, this, true); }
			}
			public ResultingIntervals.Operands ResultingIntervalsByDefaultIntervalSubType
			{
				get { return new ResultingIntervals.Operands(ResultingIntervals.Op.DefaultIntervalSubTypeId, this, false); }
			}
			public ResultingIntervals.Operands ResultingIntervalsOrNullByDefaultIntervalSubType
			{
				get { return new ResultingIntervals.Operands(ResultingIntervals.Op.DefaultIntervalSubTypeId, this, true); }
			}
			public ScheduleEntry.Operands ScheduleEntryByDefaultIntervalSubType
			{
				get { return new ScheduleEntry.Operands(ScheduleEntry.Op.DefaultIntervalSubTypeId, this, false); }
			}
			public ScheduleEntry.Operands ScheduleEntryOrNullByDefaultIntervalSubType
			{
				get { return new ScheduleEntry.Operands(ScheduleEntry.Op.DefaultIntervalSubTypeId, this, true); }
			}

			public override EntityOperands Clone() { return new DefaultIntervalSubType.Operands(relation, source, orNull); }

			/// <summary>
			/// The delegate receives the new copy, so any operands it reads come from the same copy
			/// that will carry the filter.
			/// </summary>
			public DefaultIntervalSubType.Operands WithFilter(JoinFilter<DefaultIntervalSubType.Operands> filter) 
			{ 
				var op = new DefaultIntervalSubType.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}
			public DefaultIntervalSubType.Operands WithLock(TableLock lockHint) 
			{ 
				var op = new DefaultIntervalSubType.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}


	}
}
