/*
 * Maps one TSActivityResourceMembershipAssignment row onto a DataEntity addressed by column slot;
 * the row ties an Activity to a ResourceMembershipOID with a date span, a percentage and an
 * optional operator. From, To and CreatedTime are stored as nullable ints and converted to
 * DateTime by NullableDateTimeConverter, while the keys and the percentage are read directly. The
 * nested Operands class exposes each column and relation as a query operand built from the same
 * slot numbers, starting from the shared Op singleton. Slot numbers, not declaration order, link
 * the attributes, properties and operands.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    #region M3_Entity_Boilerplate
    /// <summary>
    ///  Represents one row of data in the table 'TSActivityResourceMembershipAssignment'.
    /// </summary>
    #endregion
    [DataTableAttribute("TSActivityResourceMembershipAssignment")]
    public partial class ActivityResourceMembershipAssignment : DataEntity
    {
        #region M3_fields_and_tables_boilerplate
        /// <summary>
        /// Shared operand root, returned by GetOperands for each instance of this entity.
        /// </summary>
        public static readonly ActivityResourceMembershipAssignment.Operands Op = new ActivityResourceMembershipAssignment.Operands(true);

		protected override EntityOperands GetOperands()
		{
			return Op;
		}
        #endregion

        #region Field (pk)
        public static string CName_pk { get { return "pk"; } }
        /// <summary>
        /// [pk]
        /// </summary>
        [DataColumnAttribute("pk", 0, typeof(int?), IsIdentity=true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        #endregion

        #region Field (rowVersion)
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// [rowVersion]
        /// </summary>
        [DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        #endregion

        #region Field (From)
        /// <summary>
        /// From and To are columns declared nullable but exposed as non-nullable DateTime. Both
        /// pass through NullableDateTimeConverter using GetConvertedValue&lt;DateTime&gt; and
        /// SetConvertedValue.
        /// </summary>
        public static string CName_from { get { return "from"; } }
        /// <summary>
        /// [from]
        /// </summary>
        [DataColumnAttribute("from", 2, typeof(int?), IsNullable=true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime From { get { return GetConvertedValue<DateTime>(2); } set { SetConvertedValue(2, value); } }
        #endregion

        #region Field (To)
        public static string CName_to { get { return "to"; } }
        /// <summary>
        /// [to]
        /// </summary>
        [DataColumnAttribute("to", 3, typeof(int?), IsNullable=true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime To { get { return GetConvertedValue<DateTime>(3); } set { SetConvertedValue(3, value); } }
        #endregion

        #region Field (ResourceMembershipOId)
        /// <summary>
        /// Required key to ResourceMembershipOID at slot 4. The ResourceMembershipO relation uses
        /// this slot again, even though that relation is declared last.
        /// </summary>
        public static string CName_fk_resourceMembershipOID { get { return "fk_resourceMembershipOID"; } }
        /// <summary>
        /// [fk_resourceMembershipOID]
        /// </summary>
        [DataColumnAttribute("fk_resourceMembershipOID", 4, typeof(int), IsForeign=true, ForeignType=typeof(ResourceMembershipOID))]
        public int ResourceMembershipOId { get { return GetValue<int>(4); } set { SetValue(4, value); } }
        #endregion

        #region Field (ActivityId)
        /// <summary>
        /// Required Activity key at slot 5, shared with the Activity relation and its operands.
        /// </summary>
        public static string CName_fk_activity { get { return "fk_activity"; } }
        /// <summary>
        /// [fk_activity]
        /// </summary>
        [DataColumnAttribute("fk_activity", 5, typeof(int), IsForeign=true, ForeignType=typeof(Activity))]
        public int ActivityId { get { return GetValue<int>(5); } set { SetValue(5, value); } }
        #endregion

        #region Field (ResourceAssignmentPercentage)
        /// <summary>
        /// Percentage is a plain int with no converter. The setter hands any int value to SetValue
        /// for slot 6.
        /// </summary>
        public static string CName_resourceAssignmentPercentage { get { return "resourceAssignmentPercentage"; } }
        /// <summary>
        /// [resourceAssignmentPercentage]
        /// </summary>
        [DataColumnAttribute("resourceAssignmentPercentage", 6, typeof(int))]
        public int ResourceAssignmentPercentage { get { return GetValue<int>(6); } set { SetValue(6, value); } }
        #endregion

        #region Field (Oid_EmpIdOperatorId)
        /// <summary>
        /// Unlike ActivityItem, the operator key here is a nullable int, so an assignment can exist
        /// with no operator recorded.
        /// </summary>
        public static string CName_fk_oid_EmpIdOperator { get { return "fk_oid_EmpIdOperator"; } }
        /// <summary>
        /// [fk_oid_EmpIdOperator]
        /// </summary>
        [DataColumnAttribute("fk_oid_EmpIdOperator", 7, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(EmployeeOID))]
        public int? Oid_EmpIdOperatorId { get { return GetValue<int?>(7); } set { SetValue(7, value); } }
        #endregion

        #region Field (CreatedTime)
        /// <summary>
        /// Same integer storage and converter as From and To, exposed as non-nullable DateTime.
        /// </summary>
        public static string CName_createdTime { get { return "createdTime"; } }
        /// <summary>
        /// [createdTime]
        /// </summary>
        [DataColumnAttribute("createdTime", 8, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime CreatedTime { get { return GetConvertedValue<DateTime>(8); } set { SetConvertedValue(8, value); } }
        #endregion

        #region M3_relationships_boilerplate
        /// <summary>
        /// Relations are listed as Activity, operator and membership, but each getter and setter
        /// uses its own column slot, 5, 7 and 4, not its position in this list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Activity Activity { get { return GetRelatedValue<Activity, Activity.Operands>(5); } set { SetRelatedValue(5, value); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_EmpIdOperator { get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(7); } set { SetRelatedValue(7, value); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceMembershipOID ResourceMembershipO { get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(4); } set { SetRelatedValue(4, value); } }
        #endregion

		#region Interface boilerplate
		/// <summary>
        /// Enables generation of operand tree, indicating data path.
        /// </summary>
        #endregion
        public partial class Operands : EntityOperands
        {
			/// <summary>
			/// Builds a non-singleton root, for callers that need an operand tree of their own.
			/// </summary>
			public Operands() : this(false) {}

			internal Operands(bool isSingleton) : base(typeof(ActivityResourceMembershipAssignment), isSingleton) {}

			/// <summary>
			/// Constructor for internal relation operations
			/// </summary>
			public Operands(PropertyOperand relation,  EntityOperands source,  bool orNull) : base(typeof(ActivityResourceMembershipAssignment), relation,  source,  orNull) {}

			/// <summary>
			/// Factory the base class uses to build an empty ActivityResourceMembershipAssignment.
			/// CreateRelatedCollection below does the same for collections.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new ActivityResourceMembershipAssignment();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ActivityResourceMembershipAssignment>();
			}

			#region M3_fields_boilerplate
			/// <summary>
			/// Each operand returns GetProperty for the same slot as its entity property. For
			/// example, Op.ResourceAssignmentPercentage yields slot 6.
			/// </summary>
			public PropertyOperand From
			{
				get { return GetProperty(2); }
			}

			public PropertyOperand To
			{
				get { return GetProperty(3); }
			}

			public PropertyOperand ResourceMembershipOId
			{
				get { return GetProperty(4); }
			}

			public PropertyOperand ActivityId
			{
				get { return GetProperty(5); }
			}

			public PropertyOperand ResourceAssignmentPercentage
			{
				get { return GetProperty(6); }
			}

			public PropertyOperand Oid_EmpIdOperatorId
			{
				get { return GetProperty(7); }
			}

			public PropertyOperand CreatedTime
			{
				get { return GetProperty(8); }
			}
			#endregion

			#region M3_relations_boilerplate
			/// <summary>
			/// Forward relation operands with a null source. Each OrNull variant differs from its
			/// plain twin only in passing true for orNull.
			/// </summary>
			public Activity.Operands Activity
			{
				get { return new Activity.Operands(GetProperty(5),  null,  false); }
			}

			public Activity.Operands ActivityOrNull
			{
				get { return new Activity.Operands(GetProperty(5),  null,  true); }
			}

			public EmployeeOID.Operands Oid_EmpIdOperator
			{
				get { return new EmployeeOID.Operands(GetProperty(7),  null,  false); }
			}

			public EmployeeOID.Operands Oid_EmpIdOperatorOrNull
			{
				get { return new EmployeeOID.Operands(GetProperty(7),  null,  true); }
			}

			/// <summary>
			/// The membership operands come last here but still address slot 4, the
			/// fk_resourceMembershipOID column.
			/// </summary>
			public ResourceMembershipOID.Operands ResourceMembershipO
			{
				get { return new ResourceMembershipOID.Operands(GetProperty(4),  null,  false); }
			}

			public ResourceMembershipOID.Operands ResourceMembershipOOrNull
			{
				get { return new ResourceMembershipOID.Operands(GetProperty(4),  null,  true); }
			}
			#endregion

			/// <summary>
			/// Copies relation, source and orNull into a new instance through the relation
			/// constructor.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new ActivityResourceMembershipAssignment.Operands(relation,  source,  orNull);
			}

			/// <summary>
			/// Builds the copy before calling filter, so the filter expression uses the copy's
			/// operands, and SetFilter stores the result on that copy.
			/// </summary>
			public ActivityResourceMembershipAssignment.Operands WithFilter(JoinFilter<ActivityResourceMembershipAssignment.Operands> filter)
			{
				ActivityResourceMembershipAssignment.Operands res = new ActivityResourceMembershipAssignment.Operands(relation, source, orNull);
				res.SetFilter(filter(res));
				return res;
			}

			/// <summary>
			/// Same copy-then-set pattern as WithFilter, applied to the lock hint.
			/// </summary>
			public ActivityResourceMembershipAssignment.Operands WithLock(TableLock lockHint)
			{
				ActivityResourceMembershipAssignment.Operands res = new ActivityResourceMembershipAssignment.Operands(relation, source, orNull);
				res.SetLockHint(lockHint);
				return res;
			}
        }
    }
}
