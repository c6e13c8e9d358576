/*
 * Maps rows of the TSPlannedIntervals table to PlannedIntervals entities on top of the DataEntity
 * base and its ORM attributes. Each column property reads and writes its value through the base
 * class, using the integer of the matching Property member as the slot index. The nested Operands
 * class builds query expressions over the same slots, both for plain columns and for navigation to
 * related entities through foreign keys. The shared static Op instance is what GetOperands hands
 * to the base class. From and To are stored as int columns and surfaced as DateTime through a
 * converter, and Length as a nullable TimeSpan.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using PRITANEX.Shared.Converters;
using LanvoTo.Entities;

namespace LanvoTo.Entities
{
	[DataTable("TSPlannedIntervals")]
	public partial class PlannedIntervals:DataEntity
	{
		
		/// <summary>
		/// The base class asks for the entity's operand set here; returning the static Op avoids
		/// building a new Operands object on every call.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}
		
		/// <summary>
		/// Created through the internal constructor with isSingleton true, whereas the public
		/// parameterless constructor passes false.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands:EntityOperands, IHistoryOperands
		{
			public Operands():this(false){}	
			internal Operands(bool isSingleton):base(typeof(PlannedIntervals), isSingleton){}
			/// <summary>
			/// Builds an operand set reached from a source set through a foreign-key property
			/// operand; the OrNull navigation accessors below pass true for orNull and the plain
			/// ones pass false.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				:base(typeof(PlannedIntervals), relation, source, orNull){}
			/// <summary>
			/// Factory the ORM uses to materialize one empty PlannedIntervals before filling it
			/// from a row.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new PlannedIntervals();
			}
			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<PlannedIntervals>();
			}
	
			/// <summary>
			/// Each accessor looks up its operand by the same Property index the entity getters
			/// use, so a column and its operand always refer to the same slot.
			/// </summary>
			public PropertyOperand From{get{return GetProperty((int)PlannedIntervals.Property.From);}}
			public PropertyOperand To{get{return GetProperty((int)PlannedIntervals.Property.To);}}
			public PropertyOperand Length{get{return GetProperty((int)PlannedIntervals.Property.Length);}}
			public PropertyOperand IntervalSubTypeId{get{return GetProperty((int)PlannedIntervals.Property.IntervalSubTypeId);}}
			public PropertyOperand ResourceMembershipId{get{return GetProperty((int)PlannedIntervals.Property.ResourceMembershipId);}}
			public PropertyOperand Oid_EmploymentId{get{return GetProperty((int)PlannedIntervals.Property.Oid_EmploymentId);}}
			public PropertyOperand DefaultIntervalSubTypeId{get{return GetProperty((int)PlannedIntervals.Property.DefaultIntervalSubTypeId);}}
			public PropertyOperand IsSwap{get{return GetProperty((int)PlannedIntervals.Property.IsSwap);}}
			public PropertyOperand IsInvoluntary{get{return GetProperty((int)PlannedIntervals.Property.IsInvoluntary);}}
	
			/// <summary>
			/// Every access builds a new Operands for the related type, passing the foreign-key
			/// operand as the relation and null as the source.
			/// </summary>
			public DefaultIntervalSubType.Operands DefaultIntervalSubType{get{return new DefaultIntervalSubType.Operands(GetProperty((int)PlannedIntervals.Property.DefaultIntervalSubTypeId), null, false);}}
			public DefaultIntervalSubType.Operands DefaultIntervalSubTypeOrNull{get{return new DefaultIntervalSubType.Operands(GetProperty((int)PlannedIntervals.Property.DefaultIntervalSubTypeId), null, true);}}
			public EmploymentOID.Operands Oid_Employment{get{return new EmploymentOID.Operands(GetProperty((int)PlannedIntervals.Property.Oid_EmploymentId), null, false);}}
			public EmploymentOID.Operands Oid_EmploymentOrNull{get{return new EmploymentOID.Operands(GetProperty((int)PlannedIntervals.Property.Oid_EmploymentId), null, true);}}
			public IntervalSubType.Operands IntervalSubType{get{return new IntervalSubType.Operands(GetProperty((int)PlannedIntervals.Property.IntervalSubTypeId), null, false);}}
			public IntervalSubType.Operands IntervalSubTypeOrNull{get{return new IntervalSubType.Operands(GetProperty((int)PlannedIntervals.Property.IntervalSubTypeId), null, true);}}
			public ResourceMembershipOID.Operands ResourceMembership{get{return new ResourceMembershipOID.Operands(GetProperty((int)PlannedIntervals.Property.ResourceMembershipId), null, false);}}
			public ResourceMembershipOID.Operands ResourceMembershipOrNull{get{return new ResourceMembershipOID.Operands(GetProperty((int)PlannedIntervals.Property.ResourceMembershipId), null, true);}}
	
			/// <summary>
			/// Produces a copy by constructing a new Operands from this instance's relation, source
			/// and orNull values.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// Works on a fresh copy and passes that copy to the filter delegate, so the filter is
			/// built from the copy's own operands before SetFilter attaches it; this method does
			/// not call SetFilter on the instance it was invoked on.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				Operands op = new Operands(relation,source,orNull);
				op.SetFilter(filter(op));
				return op;
			}
			
			/// <summary>
			/// Same copy-then-set pattern as WithFilter, attaching a table lock hint to the copy
			/// only.
			/// </summary>
			public Operands WithLock(TableLock lockHint)
			{
				Operands op = new Operands(relation,source,orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}
		
		/// <summary>
		/// Ordinal 0 is the identity key; it exposes only a getter, so the value comes from the
		/// data store rather than from callers.
		/// </summary>
		public static string CName_pk_plannedIntervals{get{return "pk_plannedIntervals";}}								[DataColumn("pk_plannedIntervals", 0, typeof(int?), IsIdentity=true)]				public override int? Id{get{return GetValue<int?>((int)Property.Id);}}
		
		/// <summary>
		/// Ordinal 1 is the row-version column, likewise get-only.
		/// </summary>
		public static string CName_rowVersion{get{return "rowVersion";}}								[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]				public override int? RowVersion{get{return GetValue<int?>((int)Property.RowVersion);}}
		
		/// <summary>
		/// The column holds an int, and NullableDateTimeConverter turns it into the DateTime read
		/// and written here; To below uses the same conversion.
		/// </summary>
		public static string CName_from{get{return "from";}}								[DataColumn("from", 2, typeof(int), ValueConverterType=typeof(NullableDateTimeConverter))]				public System.DateTime From{get{return GetConvertedValue<System.DateTime>((int)Property.From);} set{SetConvertedValue((int)Property.From, value);}}
		
		public static string CName_to{get{return "to";}}								[DataColumn("to", 3, typeof(int), ValueConverterType=typeof(NullableDateTimeConverter))]				public System.DateTime To{get{return GetConvertedValue<System.DateTime>((int)Property.To);} set{SetConvertedValue((int)Property.To, value);}}
		
		/// <summary>
		/// The only nullable converted column, so a null in the database surfaces as a null
		/// TimeSpan.
		/// </summary>
		public static string CName_length{get{return "length";}}								[DataColumn("length", 4, typeof(int?), IsNullable=true, ValueConverterType=typeof(NullableTimeSpanConverter))]				public System.TimeSpan? Length{get{return GetConvertedValue<System.TimeSpan?>((int)Property.Length);} set{SetConvertedValue((int)Property.Length, value);}}
		
		/// <summary>
		/// A required foreign key to IntervalSubType; ResourceMembershipId below is the only
		/// nullable key of the four.
		/// </summary>
		public static string CName_fk_intervalSubType{get{return "fk_intervalSubType";}}								[DataColumn("fk_intervalSubType", 5, typeof(int), IsForeign=true, ForeignType=typeof(IntervalSubType))]				public int IntervalSubTypeId{get{return GetValue<int>((int)Property.IntervalSubTypeId);} set{SetValue((int)Property.IntervalSubTypeId, value);}}
		
		public static string CName_fk_resourceMembershipId{get{return "fk_resourceMembershipId";}}								[DataColumn("fk_resourceMembershipId", 6, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(ResourceMembershipOID))]				public int? ResourceMembershipId{get{return GetValue<int?>((int)Property.ResourceMembershipId);} set{SetValue((int)Property.ResourceMembershipId, value);}}
		
		public static string CName_fk_oid_EmploymentId{get{return "fk_oid_EmploymentId";}}								[DataColumn("fk_oid_EmploymentId", 7, typeof(int), IsForeign=true, ForeignType=typeof(EmploymentOID))]				public int Oid_EmploymentId{get{return GetValue<int>((int)Property.Oid_EmploymentId);} set{SetValue((int)Property.Oid_EmploymentId, value);}}
		
		public static string CName_fk_defaultIntervalSubType{get{return "fk_defaultIntervalSubType";}}								[DataColumn("fk_defaultIntervalSubType", 8, typeof(int), IsForeign=true, ForeignType=typeof(DefaultIntervalSubType))]				public int DefaultIntervalSubTypeId{get{return GetValue<int>((int)Property.DefaultIntervalSubTypeId);} set{SetValue((int)Property.DefaultIntervalSubTypeId, value);}}
		
		/// <summary>
		/// Plain bool columns with no converter, stored and read directly.
		/// </summary>
		public static string CName_IsSwap{get{return "IsSwap";}}								[DataColumn("IsSwap", 9, typeof(bool))]				public bool IsSwap{get{return GetValue<bool>((int)Property.IsSwap);} set{SetValue((int)Property.IsSwap, value);}}
		
		public static string CName_IsInvoluntary{get{return "IsInvoluntary";}}								[DataColumn("IsInvoluntary", 10, typeof(bool))]				public bool IsInvoluntary{get{return GetValue<bool>((int)Property.IsInvoluntary);} set{SetValue((int)Property.IsInvoluntary, value);}}
		/// <summary>
		/// The related-entity properties load and assign the referenced row through the foreign-key
		/// slot with the same index as the matching Id property. They are hidden from debugger
		/// variable windows, so those windows do not evaluate their getters.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]		public DefaultIntervalSubType DefaultIntervalSubType{get{return GetRelatedValue<DefaultIntervalSubType, DefaultIntervalSubType.Operands>((int)PlannedIntervals.Property.DefaultIntervalSubTypeId);} set{SetRelatedValue((int)PlannedIntervals.Property.DefaultIntervalSubTypeId, value);}}		[DebuggerBrowsable(DebuggerBrowsableState.Never)]		public EmploymentOID Oid_Employment{get{return GetRelatedValue<EmploymentOID, EmploymentOID.Operands>((int)PlannedIntervals.Property.Oid_EmploymentId);} set{SetRelatedValue((int)PlannedIntervals.Property.Oid_EmploymentId, value);}}		[DebuggerBrowsable(DebuggerBrowsableState.Never)]		public IntervalSubType IntervalSubType{get{return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>((int)PlannedIntervals.Property.IntervalSubTypeId);} set{SetRelatedValue((int)PlannedIntervals.Property.IntervalSubTypeId, value);}}		[DebuggerBrowsable(DebuggerBrowsableState.Never)]		public ResourceMembershipOID ResourceMembership{get{return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>((int)PlannedIntervals.Property.ResourceMembershipId);} set{SetRelatedValue((int)PlannedIntervals.Property.ResourceMembershipId, value);}}	}
}
