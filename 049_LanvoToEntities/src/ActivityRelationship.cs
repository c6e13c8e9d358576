/*
 * Maps one TSActivityRelationship row, a link from one Activity to another with an integer type
 * code, onto a DataEntity whose properties address numbered column slots. Both foreign keys point
 * at Activity, so Source and Target are two separate relations to the same table, told apart only
 * by their slots, 2 and 3. The nested Operands class mirrors those slots for query building, with
 * the shared Op singleton as the usual starting point and WithFilter and WithLock producing
 * modified copies.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    #region M3_Entity_Boilerplate
    /// <summary>
    ///  Represents one row of data in the table 'TSActivityRelationship'.
    /// </summary>
    #endregion
    [DataTableAttribute("TSActivityRelationship")]
    public partial class ActivityRelationship : DataEntity
    {
        #region M3_fields_and_tables_boilerplate
        /// <summary>
        /// Shared root returned by GetOperands for each ActivityRelationship.
        /// </summary>
        public static readonly ActivityRelationship.Operands Op = new ActivityRelationship.Operands(true);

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

        #region Field (rowversion)
        /// <summary>
        /// The row-version column in this table is spelled rowversion in lower case, so the
        /// attribute and CName_rowversion use that spelling instead of rowVersion.
        /// </summary>
        public static string CName_rowversion { get { return "rowversion"; } }
        /// <summary>
        /// [rowversion]
        /// </summary>
        [DataColumnAttribute("rowversion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        #endregion

        #region Field (SourceId)
        /// <summary>
        /// SourceId and TargetId both have ForeignType Activity. Swapping their slot numbers would
        /// reverse the direction of each relationship read through Source and Target.
        /// </summary>
        public static string CName_fk_source { get { return "fk_source"; } }
        /// <summary>
        /// [fk_source]
        /// </summary>
        [DataColumnAttribute("fk_source", 2, typeof(int), IsForeign=true, ForeignType=typeof(Activity))]
        public int SourceId { get { return GetValue<int>(2); } set { SetValue(2, value); } }
        #endregion

        #region Field (TargetId)
        public static string CName_fk_target { get { return "fk_target"; } }
        /// <summary>
        /// [fk_target]
        /// </summary>
        [DataColumnAttribute("fk_target", 3, typeof(int), IsForeign=true, ForeignType=typeof(Activity))]
        public int TargetId { get { return GetValue<int>(3); } set { SetValue(3, value); } }
        #endregion

        #region Field (Type)
        /// <summary>
        /// Type is a plain int with no value converter, so the stored number is returned as is.
        /// </summary>
        public static string CName_type { get { return "type"; } }
        /// <summary>
        /// [type]
        /// </summary>
        [DataColumnAttribute("type", 4, typeof(int))]
        public int Type { get { return GetValue<int>(4); } set { SetValue(4, value); } }
        #endregion

        #region M3_relationships_boilerplate
        /// <summary>
        /// Source reads slot 2 and Target reads slot 3, each returning an Activity loaded through
        /// Activity.Operands.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Activity Source { get { return GetRelatedValue<Activity, Activity.Operands>(2); } set { SetRelatedValue(2, value); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Activity Target { get { return GetRelatedValue<Activity, Activity.Operands>(3); } set { SetRelatedValue(3, value); } }
        #endregion

		#region Interface boilerplate
		/// <summary>
        /// Enables generation of operand tree, indicating data path.
        /// </summary>
        #endregion
        public partial class Operands : EntityOperands
        {
			/// <summary>
			/// Builds a non-singleton root, distinct from the shared Op.
			/// </summary>
			public Operands() : this(false) {}

			internal Operands(bool isSingleton) : base(typeof(ActivityRelationship), isSingleton) {}

			/// <summary>
			/// Constructor for internal relation operations
			/// </summary>
			public Operands(PropertyOperand relation,  EntityOperands source,  bool orNull) : base(typeof(ActivityRelationship), relation,  source,  orNull) {}

			/// <summary>
			/// Factories the base class uses to create an empty entity or collection of this type.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new ActivityRelationship();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ActivityRelationship>();
			}

			#region M3_fields_boilerplate
			public PropertyOperand SourceId
			{
				get { return GetProperty(2); }
			}

			public PropertyOperand TargetId
			{
				get { return GetProperty(3); }
			}

			public PropertyOperand Type
			{
				get { return GetProperty(4); }
			}
			#endregion

			#region M3_relations_boilerplate
			/// <summary>
			/// Both relation pairs build Activity.Operands, so a query can reach Activity twice
			/// from one row. The relation argument, slot 2 or slot 3, keeps the two paths apart.
			/// The OrNull forms differ only in passing true.
			/// </summary>
			public Activity.Operands Source
			{
				get { return new Activity.Operands(GetProperty(2),  null,  false); }
			}

			public Activity.Operands SourceOrNull
			{
				get { return new Activity.Operands(GetProperty(2),  null,  true); }
			}

			public Activity.Operands Target
			{
				get { return new Activity.Operands(GetProperty(3),  null,  false); }
			}

			public Activity.Operands TargetOrNull
			{
				get { return new Activity.Operands(GetProperty(3),  null,  true); }
			}
			#endregion

			/// <summary>
			/// Copies relation, source and orNull into a new instance through the relation
			/// constructor.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new ActivityRelationship.Operands(relation,  source,  orNull);
			}

			/// <summary>
			/// The copy exists before filter runs, so the filter is built on the copy's operands
			/// and stored on it with SetFilter. WithLock below applies the same pattern to the lock
			/// hint.
			/// </summary>
			public ActivityRelationship.Operands WithFilter(JoinFilter<ActivityRelationship.Operands> filter)
			{
				ActivityRelationship.Operands res = new ActivityRelationship.Operands(relation, source, orNull);
				res.SetFilter(filter(res));
				return res;
			}

			public ActivityRelationship.Operands WithLock(TableLock lockHint)
			{
				ActivityRelationship.Operands res = new ActivityRelationship.Operands(relation, source, orNull);
				res.SetLockHint(lockHint);
				return res;
			}
        }
    }
}
