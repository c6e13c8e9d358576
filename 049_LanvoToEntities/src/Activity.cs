using System;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;
using System.Data;
using PRITANEX.Shared;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	#region Activity Entity

	/// <summary>
	/// This type represents a row in the <code>TSActivity</code> table.
	/// </summary>
	[DataTable("TSActivity")]
	public class Activity : DataEntity
	{
		#region Operator
		/// <summary>
		/// The shared operands instance, built with isSingleton set. GetOperands and the static
		/// lookups such as Op.ParentActivityId read it. Filters and lock hints belong on copies
		/// made with WithFilter or WithLock, never on this instance.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		/// <summary>
		/// This type is the operator class for the <code>Activity</code> entity.
		/// </summary>
		public class Operands : EntityOperands
		{
			#region Constructor
			
			public Operands() : this(false)
			{
			}

			/// <summary>
			/// Only the static Op passes true. Instances built through the public constructors are
			/// independent and may be filtered or locked.
			/// </summary>
			internal Operands(bool isSingleton)
				: base(typeof(Activity), isSingleton)
			{
			}

			/// <summary>
			/// relation names the foreign-key property operand used for the join. source is the
			/// operands the join starts from. For many-to-one navigation, such as ParentActivity or
			/// Project, source is null and relation is a column of this table. For one-to-many
			/// navigation, such as ActivityByParentActivity, relation is the child table's key and
			/// source is this instance. orNull picks the nullable join variant.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(Activity), relation, source, orNull)
			{
			}
			#endregion
			
			#region Creation Methods
			
			public override DataEntity CreateEntity()
			{
				return new Activity();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Activity>();
			}
			#endregion
			
			#region PropertyOperands
			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>activityCode</code>.
			/// </summary>
			public PropertyOperand ActivityCode { get { return GetProperty(2); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_parentActivity</code>.
			/// </summary>
			public PropertyOperand ParentActivityId { get { return GetProperty(3); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_project</code>.
			/// </summary>
			public PropertyOperand ProjectId { get { return GetProperty(4); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>scheduleModel</code>.
			/// </summary>
			public PropertyOperand ScheduleModel { get { return GetProperty(5); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>completionCondition</code>.
			/// </summary>
			public PropertyOperand CompletionCondition { get { return GetProperty(6); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>position</code>.
			/// </summary>
			public PropertyOperand Position { get { return GetProperty(7); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>length</code>.
			/// </summary>
			public PropertyOperand Length { get { return GetProperty(8); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>startTime</code>.
			/// </summary>
			public PropertyOperand StartTime { get { return GetProperty(9); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>priority</code>.
			/// </summary>
			public PropertyOperand Priority { get { return GetProperty(10); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>status</code>.
			/// </summary>
			public PropertyOperand Status { get { return GetProperty(11); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_oid_EmpIdOperator</code>.
			/// </summary>
			public PropertyOperand Oid_EmpIdOperatorId { get { return GetProperty(12); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>createdTime</code>.
			/// </summary>
			public PropertyOperand CreatedTime { get { return GetProperty(13); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>scheduleOptions</code>.
			/// </summary>
			public PropertyOperand ScheduleOptions { get { return GetProperty(14); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_calculationEngine</code>.
			/// </summary>
			public PropertyOperand CalculationEngineId { get { return GetProperty(15); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>activityType</code>.
			/// </summary>
			public PropertyOperand ActivityType { get { return GetProperty(16); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_activityItem</code>.
			/// </summary>
			public PropertyOperand ActivityItemId { get { return GetProperty(17); } }
			#endregion
			
			#region RelationOperands
			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>ParentActivity</code>.
			/// </summary>
			public Activity.Operands ParentActivity { get { return new Activity.Operands(GetProperty(3), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>ParentActivity</code>.
			/// </summary>
			public Activity.Operands ParentActivityOrNull { get { return new Activity.Operands(GetProperty(3), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>ActivityItem</code>.
			/// </summary>
			public ActivityItem.Operands ActivityItem { get { return new ActivityItem.Operands(GetProperty(17), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>ActivityItem</code>.
			/// </summary>
			public ActivityItem.Operands ActivityItemOrNull { get { return new ActivityItem.Operands(GetProperty(17), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>CalculationEngine</code>.
			/// </summary>
			public CalcEngineInstance.Operands CalculationEngine { get { return new CalcEngineInstance.Operands(GetProperty(15), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>CalculationEngine</code>.
			/// </summary>
			public CalcEngineInstance.Operands CalculationEngineOrNull { get { return new CalcEngineInstance.Operands(GetProperty(15), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>Oid_EmpIdOperator</code>.
			/// </summary>
			public EmployeeOID.Operands Oid_EmpIdOperator { get { return new EmployeeOID.Operands(GetProperty(12), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>Oid_EmpIdOperator</code>.
			/// </summary>
			public EmployeeOID.Operands Oid_EmpIdOperatorOrNull { get { return new EmployeeOID.Operands(GetProperty(12), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>Project</code>.
			/// </summary>
			public Project.Operands Project { get { return new Project.Operands(GetProperty(4), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>Project</code>.
			/// </summary>
			public Project.Operands ProjectOrNull { get { return new Project.Operands(GetProperty(4), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>AccountLedgerByActivity</code> from the many side.
			/// </summary>
			public AccountLedger.Operands AccountLedgerByActivity { get { return new AccountLedger.Operands(AccountLedger.Op.ActivityId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>AccountLedgerByActivity</code> from the many side.
			/// </summary>
			public AccountLedger.Operands AccountLedgerOrNullByActivity { get { return new AccountLedger.Operands(AccountLedger.Op.ActivityId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityByParentActivity</code> from the many side.
			/// </summary>
			public Activity.Operands ActivityByParentActivity { get { return new Activity.Operands(Activity.Op.ParentActivityId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityByParentActivity</code> from the many side.
			/// </summary>
			public Activity.Operands ActivityOrNullByParentActivity { get { return new Activity.Operands(Activity.Op.ParentActivityId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityAccountAssignmentByActivity</code> from the many side.
			/// </summary>
			public ActivityAccountAssignment.Operands ActivityAccountAssignmentByActivity { get { return new ActivityAccountAssignment.Operands(ActivityAccountAssignment.Op.ActivityId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityAccountAssignmentByActivity</code> from the many side.
			/// </summary>
			public ActivityAccountAssignment.Operands ActivityAccountAssignmentOrNullByActivity { get { return new ActivityAccountAssignment.Operands(ActivityAccountAssignment.Op.ActivityId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityRelationshipBySource</code> from the many side.
			/// </summary>
			public ActivityRelationship.Operands ActivityRelationshipBySource { get { return new ActivityRelationship.Operands(ActivityRelationship.Op.SourceId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityRelationshipBySource</code> from the many side.
			/// </summary>
			public ActivityRelationship.Operands ActivityRelationshipOrNullBySource { get { return new ActivityRelationship.Operands(ActivityRelationship.Op.SourceId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityRelationshipByTarget</code> from the many side.
			/// </summary>
			public ActivityRelationship.Operands ActivityRelationshipByTarget { get { return new ActivityRelationship.Operands(ActivityRelationship.Op.TargetId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityRelationshipByTarget</code> from the many side.
			/// </summary>
			public ActivityRelationship.Operands ActivityRelationshipOrNullByTarget { get { return new ActivityRelationship.Operands(ActivityRelationship.Op.TargetId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityResourceMembershipAssignmentByActivity</code> from the many side.
			/// </summary>
			public ActivityResourceMembershipAssignment.Operands ActivityResourceMembershipAssignmentByActivity { get { return new ActivityResourceMembershipAssignment.Operands(ActivityResourceMembershipAssignment.Op.ActivityId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityResourceMembershipAssignmentByActivity</code> from the many side.
			/// </summary>
			public ActivityResourceMembershipAssignment.Operands ActivityResourceMembershipAssignmentOrNullByActivity { get { return new ActivityResourceMembershipAssignment.Operands(ActivityResourceMembershipAssignment.Op.ActivityId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityResourceRequirementByActivity</code> from the many side.
			/// </summary>
			public ActivityResourceRequirement.Operands ActivityResourceRequirementByActivity { get { return new ActivityResourceRequirement.Operands(ActivityResourceRequirement.Op.ActivityId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ActivityResourceRequirementByActivity</code> from the many side.
			/// </summary>
			public ActivityResourceRequirement.Operands ActivityResourceRequirementOrNullByActivity { get { return new ActivityResourceRequirement.Operands(ActivityResourceRequirement.Op.ActivityId, this, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the one-to-many relationship named
			/// <code>ProjectReportingByActivity</code> from the many side.
			/// </summary>
			public ProjectReporting.Operands ProjectReportingByActivity { get { return new ProjectReporting.Operands(ProjectReporting.Op.ActivityId, this, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the one-to-many relationship named
			/// <code>ProjectReportingByActivity</code> from the many side.
			/// </summary>
			public ProjectReporting.Operands ProjectReportingOrNullByActivity { get { return new ProjectReporting.Operands(ProjectReporting.Op.ActivityId, this, true); } }
			#endregion
			
			#region Misc
			/// <summary>
			/// Copies only relation, source and orNull. It does not copy a filter or lock hint.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}
			
			/// <summary>
			/// Clones this <code>Operands</code> instance and applies the specified
			/// filter to the cloned instance.
			/// </summary>
			/// <param name="filter">
			/// The filter that should be applied to the clone.
			/// </param>
			/// <returns>
			/// The filtered operand instance.
			/// </returns>
			public Activity.Operands WithFilter(JoinFilter<Activity.Operands> filter)
			{
				// The clone takes only relation, source and orNull, so a filter already applied to
				// this instance is not kept. Chaining WithFilter calls keeps only the last filter.
				Activity.Operands result = new Activity.Operands(relation, source, orNull);
				// The delegate builds its condition against the clone, so the column references in
				// the filter point at the clone's table reference.
				result.SetFilter(filter(result));
				return result;
			}
			
			/// <summary>
			/// Clones this <code>Operands</code> instance and sets the lock hint
			/// of the specified type for the table corresponding to the type of entity
			/// the <code>Operands</code> instance manipulates.
			/// </summary>
			/// <remarks>
			/// Clones this <code>Operands</code> instance and sets the lock hint
			/// of the specified type for the table corresponding to the type of entity
			/// the <code>Operands</code> instance manipulates.
			/// Setting this lock hint is a way of controlling the concurrency behavior
			/// of individual SQL statements executed against the associated table. If
			/// no lock hint is specified for a particular table reference the database
			/// server will determine the locking behavior of that particular reference
			/// outside the scope of any transactions.
			/// </remarks>
			/// <param name="lockHint">
			/// The type of the lock to apply to the table this <code>Operands</code>
			/// instance presents.
			/// </param>
			/// <returns>
			/// An operand instance with the specified lock hint set for its associated
			/// table.
			/// </returns>
			public Activity.Operands WithLock(TableLock lockHint)
			{
				// This is a fresh copy, so the hint stays on this query path and does not change
				// Op or the operands it was called on.
				Activity.Operands result = new Activity.Operands(relation, source, orNull);
				result.SetLockHint(lockHint);
				return result;
			}
			#endregion
		}
		#endregion
		
		#region IOperandsProvider implementation
		/// <summary>
		/// Every Activity returns the shared Op, so anything done to the returned operands applies
		/// to all Activity queries.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}
		#endregion
		
		#region Public properties
		
        /// <summary>
        /// Each CName_ value must stay equal to the name in its DataColumn attribute. The numeric
        /// index in that attribute must stay equal to the ordinal used by the property, by
        /// GetProperty in Operands and by the related-entity accessors. For example,
        /// fk_parentActivity is 3 in all four places. Renumbering one place without the others maps
        /// a property onto the wrong column.
        /// </summary>
        public static string CName_pk { get { return "pk"; } }
		
		/// <summary>
		/// Gets the <code>pk</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("pk", 0, typeof(Int32?), IsIdentity=true)]
		public override Int32? Id { get { return GetValue<Int32?>(0); } }
		
        /// <summary>
        /// RowVersion has no setter because the row-version column is maintained by the data layer
        /// and not by callers.
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }
		
		/// <summary>
		/// Gets the <code>rowVersion</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("rowVersion", 1, typeof(Int32?), IsRowVersion=true)]
		public override Int32? RowVersion { get { return GetValue<Int32?>(1); } }
		
        /// <summary>
        /// This is the only string column, limited to 50 characters and nullable.
        /// </summary>
        public static string CName_activityCode { get { return "activityCode"; } }
		
		/// <summary>
		/// Gets or sets the <code>activityCode</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("activityCode", 2, typeof(String), IsNullable=true, MaxLength=50)]
		public string ActivityCode { get { return GetValue<string>(2); } set { SetValue<string>(2, value); } }
		
        /// <summary>
        /// A self-reference to the same table. A null value marks an activity without a parent. The
        /// children of an activity come from ActivityByParentActivity, which filters other Activity
        /// rows on this same column.
        /// </summary>
        public static string CName_fk_parentActivity { get { return "fk_parentActivity"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_parentActivity</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("fk_parentActivity", 3, typeof(Int32?), IsNullable=true, IsForeign = true, ForeignType = typeof(Activity))]
		public Int32? ParentActivityId { get { return GetValue<Int32?>(3); } set { SetValue<Int32?>(3, value); } }
		
        /// <summary>
        /// This foreign key is required, yet ProjectOrNull still exists for joins that should keep
        /// unmatched rows.
        /// </summary>
        public static string CName_fk_project { get { return "fk_project"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_project</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("fk_project", 4, typeof(Int32), IsForeign = true, ForeignType = typeof(Project))]
		public Int32 ProjectId { get { return GetValue<Int32>(4); } set { SetValue<Int32>(4, value); } }
		
        /// <summary>
        /// The enum is stored as its Int32 value through EnumEntityValueConverter. Renumbering
        /// ActivitySchedulingModel members changes the meaning of stored rows.
        /// </summary>
        public static string CName_scheduleModel { get { return "scheduleModel"; } }
		
		/// <summary>
		/// Gets or sets the <code>scheduleModel</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("scheduleModel", 5, typeof(Int32), ValueConverterType=typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<ActivitySchedulingModel>))]
		public ActivitySchedulingModel ScheduleModel { get { return GetConvertedValue<ActivitySchedulingModel>(5); } set { SetConvertedValue<ActivitySchedulingModel>(5, value); } }
		
        /// <summary>
        /// Stored as an Int32 enum value, so the numbers of the ActivityCompletionCondition members
        /// are part of the stored data.
        /// </summary>
        public static string CName_completionCondition { get { return "completionCondition"; } }
		
		/// <summary>
		/// Gets or sets the <code>completionCondition</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("completionCondition", 6, typeof(Int32), ValueConverterType=typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<ActivityCompletionCondition>))]
		public ActivityCompletionCondition CompletionCondition { get { return GetConvertedValue<ActivityCompletionCondition>(6); } set { SetConvertedValue<ActivityCompletionCondition>(6, value); } }
		
        public static string CName_position { get { return "position"; } }
		
		/// <summary>
		/// Gets or sets the <code>position</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("position", 7, typeof(Int32))]
		public Int32 Position { get { return GetValue<Int32>(7); } set { SetValue<Int32>(7, value); } }
		
        /// <summary>
        /// A TimeSpan stored in an Int32 column through TimeSpanConverter. The range and resolution
        /// of Length are bounded by what that converter fits into an Int32.
        /// </summary>
        public static string CName_length { get { return "length"; } }
		
		/// <summary>
		/// Gets or sets the <code>length</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("length", 8, typeof(Int32), ValueConverterType=typeof(TimeSpanConverter))]
		public TimeSpan Length { get { return GetConvertedValue<TimeSpan>(8); } set { SetConvertedValue<TimeSpan>(8, value); } }
		
        /// <summary>
        /// This is the only nullable DateTime property here. It returns null when the column is
        /// DBNull, for example for an activity that has no start time set.
        /// </summary>
        public static string CName_startTime { get { return "startTime"; } }
		
		/// <summary>
		/// Gets or sets the <code>startTime</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("startTime", 9, typeof(Int32?), IsNullable=true, ValueConverterType=typeof(NullableDateTimeConverter))]
		public DateTime? StartTime { get { return GetConvertedValue<DateTime?>(9); } set { SetConvertedValue<DateTime?>(9, value); } }
		
        /// <summary>
        /// A plain integer, with no converter and no range applied by this entity.
        /// </summary>
        public static string CName_priority { get { return "priority"; } }
		
		/// <summary>
		/// Gets or sets the <code>priority</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("priority", 10, typeof(Int32))]
		public Int32 Priority { get { return GetValue<Int32>(10); } set { SetValue<Int32>(10, value); } }
		
        /// <summary>
        /// Stored as the Int32 value of ActivityStatus, so member numbers must stay stable across
        /// releases.
        /// </summary>
        public static string CName_status { get { return "status"; } }
		
		/// <summary>
		/// Gets or sets the <code>status</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("status", 11, typeof(Int32), ValueConverterType=typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<ActivityStatus>))]
		public ActivityStatus Status { get { return GetConvertedValue<ActivityStatus>(11); } set { SetConvertedValue<ActivityStatus>(11, value); } }
		
        /// <summary>
        /// Nullable here, unlike the same-named column in AccountTransaction. It is also declared
        /// as a foreign key to EmployeeOID, which is what makes the Oid_EmpIdOperator relation
        /// operands possible.
        /// </summary>
        public static string CName_fk_oid_EmpIdOperator { get { return "fk_oid_EmpIdOperator"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_oid_EmpIdOperator</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("fk_oid_EmpIdOperator", 12, typeof(Int32?), IsNullable=true, IsForeign = true, ForeignType = typeof(EmployeeOID))]
		public Int32? Oid_EmpIdOperatorId { get { return GetValue<Int32?>(12); } set { SetValue<Int32?>(12, value); } }
		
        public static string CName_createdTime { get { return "createdTime"; } }
		
		/// <summary>
		/// Gets or sets the <code>createdTime</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("createdTime", 13, typeof(Int32?), IsNullable=true, ValueConverterType=typeof(NullableDateTimeConverter))]
		public DateTime CreatedTime { get { return GetConvertedValue<DateTime>(13); } set { SetConvertedValue<DateTime>(13, value); } }
		
        /// <summary>
        /// A raw Int32 with no converter. Any meaning of its values is left to the callers.
        /// </summary>
        public static string CName_scheduleOptions { get { return "scheduleOptions"; } }
		
		/// <summary>
		/// Gets or sets the <code>scheduleOptions</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("scheduleOptions", 14, typeof(Int32))]
		public Int32 ScheduleOptions { get { return GetValue<Int32>(14); } set { SetValue<Int32>(14, value); } }
		
        /// <summary>
        /// Optional link to a CalcEngineInstance. A null value leaves CalculationEngine unset, and
        /// CalculationEngineOrNull keeps such rows in joins.
        /// </summary>
        public static string CName_fk_calculationEngine { get { return "fk_calculationEngine"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_calculationEngine</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("fk_calculationEngine", 15, typeof(Int32?), IsNullable=true, IsForeign = true, ForeignType = typeof(CalcEngineInstance))]
		public Int32? CalculationEngineId { get { return GetValue<Int32?>(15); } set { SetValue<Int32?>(15, value); } }
		
        public static string CName_activityType { get { return "activityType"; } }
		
		/// <summary>
		/// Gets or sets the <code>activityType</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("activityType", 16, typeof(Int32?), IsNullable=true, ValueConverterType=typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<ActivityType>))]
		public ActivityType ActivityType { get { return GetConvertedValue<ActivityType>(16); } set { SetConvertedValue<ActivityType>(16, value); } }
		
        /// <summary>
        /// Optional link to an ActivityItem. ActivityItem and ActivityItemOrNull join on this
        /// column at ordinal 17.
        /// </summary>
        public static string CName_fk_activityItem { get { return "fk_activityItem"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_activityItem</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("fk_activityItem", 17, typeof(Int32?), IsNullable=true, IsForeign = true, ForeignType = typeof(ActivityItem))]
		public Int32? ActivityItemId { get { return GetValue<Int32?>(17); } set { SetValue<Int32?>(17, value); } }
		#endregion
		
		#region Related Entities
		
		/// <summary>
		/// Gets or sets the related <code>Activity</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Activity ParentActivity { get { return ((Activity)(GetRelatedValue<Activity, Activity.Operands>(3))); } set { SetRelatedValue<Activity>(3, value); } }
		
		/// <summary>
		/// Gets or sets the related <code>ActivityItem</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ActivityItem ActivityItem { get { return ((ActivityItem)(GetRelatedValue<ActivityItem, ActivityItem.Operands>(17))); } set { SetRelatedValue<ActivityItem>(17, value); } }
		
		/// <summary>
		/// Gets or sets the related <code>CalcEngineInstance</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public CalcEngineInstance CalculationEngine { get { return ((CalcEngineInstance)(GetRelatedValue<CalcEngineInstance, CalcEngineInstance.Operands>(15))); } set { SetRelatedValue<CalcEngineInstance>(15, value); } }
		
		/// <summary>
		/// Gets or sets the related <code>EmployeeOID</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public EmployeeOID Oid_EmpIdOperator { get { return ((EmployeeOID)(GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(12))); } set { SetRelatedValue<EmployeeOID>(12, value); } }
		
		/// <summary>
		/// Gets or sets the related <code>Project</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Project Project { get { return ((Project)(GetRelatedValue<Project, Project.Operands>(4))); } set { SetRelatedValue<Project>(4, value); } }
		
		/// <summary>
		/// Gets the <code>AccountLedger</code> entities related to this instance
		/// through the one-to-many relationship named <code>AccountLedgerByActivity</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountLedger> AccountLedgerByActivity { get { return GetRelatedValues<AccountLedger, AccountLedger.Operands>(AccountLedger.Op.ActivityId); } }
		
		/// <summary>
		/// Gets the <code>Activity</code> entities related to this instance
		/// through the one-to-many relationship named <code>ActivityByParentActivity</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Activity> ActivityByParentActivity { get { return GetRelatedValues<Activity, Activity.Operands>(Op.ParentActivityId); } }
		
		/// <summary>
		/// Gets the <code>ActivityAccountAssignment</code> entities related to this instance
		/// through the one-to-many relationship named <code>ActivityAccountAssignmentByActivity</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityAccountAssignment> ActivityAccountAssignmentByActivity { get { return GetRelatedValues<ActivityAccountAssignment, ActivityAccountAssignment.Operands>(ActivityAccountAssignment.Op.ActivityId); } }
		
		/// <summary>
		/// Gets the <code>ActivityRelationship</code> entities related to this instance
		/// through the one-to-many relationship named <code>ActivityRelationshipBySource</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityRelationship> ActivityRelationshipBySource { get { return GetRelatedValues<ActivityRelationship, ActivityRelationship.Operands>(ActivityRelationship.Op.SourceId); } }
		
		/// <summary>
		/// Gets the <code>ActivityRelationship</code> entities related to this instance
		/// through the one-to-many relationship named <code>ActivityRelationshipByTarget</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityRelationship> ActivityRelationshipByTarget { get { return GetRelatedValues<ActivityRelationship, ActivityRelationship.Operands>(ActivityRelationship.Op.TargetId); } }
		
		/// <summary>
		/// Gets the <code>ActivityResourceMembershipAssignment</code> entities related to this instance
		/// through the one-to-many relationship named <code>ActivityResourceMembershipAssignmentByActivity</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityResourceMembershipAssignment> ActivityResourceMembershipAssignmentByActivity { get { return GetRelatedValues<ActivityResourceMembershipAssignment, ActivityResourceMembershipAssignment.Operands>(ActivityResourceMembershipAssignment.Op.ActivityId); } }
		
		/// <summary>
		/// Gets the <code>ActivityResourceRequirement</code> entities related to this instance
		/// through the one-to-many relationship named <code>ActivityResourceRequirementByActivity</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityResourceRequirement> ActivityResourceRequirementByActivity { get { return GetRelatedValues<ActivityResourceRequirement, ActivityResourceRequirement.Operands>(ActivityResourceRequirement.Op.ActivityId); } }
		
		/// <summary>
		/// Gets the <code>ProjectReporting</code> entities related to this instance
		/// through the one-to-many relationship named <code>ProjectReportingByActivity</code>
		/// from the many side. The related entities collection will not be loaded unless
		/// the property is read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ProjectReporting> ProjectReportingByActivity { get { return GetRelatedValues<ProjectReporting, ProjectReporting.Operands>(ProjectReporting.Op.ActivityId); } }
		#endregion
	}
	#endregion
}
