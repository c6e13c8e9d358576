/*
 * Maps one row of the TSActivityAccountAssignment table, which links an Activity and an Account
 * through two integer foreign keys, onto a DataEntity whose properties read and write numbered
 * column slots. Each column appears in three places: a DataColumnAttribute carrying its index, an
 * entity property that calls GetValue or SetValue with that index, and a PropertyOperand in the
 * nested Operands class that calls GetProperty with the same index. These indexes must stay
 * aligned. Queries start from the static Op singleton, whose relation properties produce Operands
 * for the joined tables, and WithFilter and WithLock return fresh copies rather than changing the
 * instance they are called on.
 */
using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    #region M3_Entity_Boilerplate
    /// <summary>
    ///  Represents one row of data in the table 'TSActivityAccountAssignment'.
    /// </summary>
    #endregion
    [DataTableAttribute("TSActivityAccountAssignment")]
    public partial class ActivityAccountAssignment : DataEntity
    {
        #region M3_fields_and_tables_boilerplate
        /// <summary>
        /// Shared query root for this table, built with the singleton flag set. GetOperands hands
        /// this same instance to every entity, so per-query changes belong on the copies that
        /// WithFilter and WithLock return.
        /// </summary>
        public static readonly ActivityAccountAssignment.Operands Op = new ActivityAccountAssignment.Operands(true);

		protected override EntityOperands GetOperands()
		{
			return Op;
		}
        #endregion

        #region Field (pk)
        /// <summary>
        /// Returns the literal column name, which is the same text as the first argument of the
        /// DataColumnAttribute on Id. Renaming the column means editing both.
        /// </summary>
        public static string CName_pk { get { return "pk"; } }
        /// <summary>
        /// [pk]
        /// </summary>
        [DataColumnAttribute("pk", 0, typeof(int?), IsIdentity=true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        #endregion

        #region Field (rowVersion)
        /// <summary>
        /// Row-version column at slot 1. Like Id, it exposes only a getter in this class, so
        /// callers cannot assign it through the entity.
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// [rowVersion]
        /// </summary>
        [DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        #endregion

        #region Field (calcEngineReference)
        /// <summary>
        /// Optional string of at most 50 characters in slot 2. Unlike the key columns, it has a
        /// setter that writes through SetValue at the same index.
        /// </summary>
        public static string CName_calcEngineReference { get { return "calcEngineReference"; } }
        /// <summary>
        /// [calcEngineReference]
        /// </summary>
        [DataColumnAttribute("calcEngineReference", 2, typeof(string), IsNullable = true, MaxLength=50)]
        public string CalcEngineReference { get { return GetValue<string>(2); } set { SetValue(2, value); } }
        #endregion

        #region Field (ActivityId)
        /// <summary>
        /// Foreign key to Activity in slot 3. The Activity relation property, Operands.ActivityId
        /// and Operands.Activity also use index 3, so moving this column means changing all four.
        /// </summary>
        public static string CName_fk_Activity { get { return "fk_Activity"; } }
        /// <summary>
        /// [fk_Activity]
        /// </summary>
        [DataColumnAttribute("fk_Activity", 3, typeof(int), IsForeign=true, ForeignType=typeof(Activity))]
        public int ActivityId { get { return GetValue<int>(3); } set { SetValue(3, value); } }
        #endregion

        #region Field (AccontId)
        /// <summary>
        /// Foreign key to Account in slot 4. The Accont relation property and its two operands
        /// share this slot in the same way.
        /// </summary>
        public static string CName_fk_Accont { get { return "fk_Accont"; } }
        /// <summary>
        /// [fk_Accont]
        /// </summary>
        [DataColumnAttribute("fk_Accont", 4, typeof(int), IsForeign=true, ForeignType=typeof(Account))]
        public int AccontId { get { return GetValue<int>(4); } set { SetValue(4, value); } }
        #endregion

        #region M3_relationships_boilerplate
        /// <summary>
        /// Hides the relation from the debugger's variable view, so inspecting an entity does not
        /// evaluate GetRelatedValue. The getter resolves the related Activity from slot 3, and the
        /// setter writes it back to that slot through SetRelatedValue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Activity Activity { get { return GetRelatedValue<Activity, Activity.Operands>(3); } set { SetRelatedValue(3, value); } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Account Accont { get { return GetRelatedValue<Account, Account.Operands>(4); } set { SetRelatedValue(4, value); } }
        #endregion

		#region Interface boilerplate
		/// <summary>
        /// Enables generation of operand tree, indicating data path.
        /// </summary>
        #endregion
        public partial class Operands : EntityOperands
        {
			/// <summary>
			/// Builds a non-singleton root, for callers that need their own operand tree instead of
			/// the shared Op.
			/// </summary>
			public Operands() : this(false) {}

			internal Operands(bool isSingleton) : base(typeof(ActivityAccountAssignment), isSingleton) {}

			/// <summary>
			/// Constructor for internal relation operations
			/// </summary>
			public Operands(PropertyOperand relation,  EntityOperands source,  bool orNull) : base(typeof(ActivityAccountAssignment), relation,  source,  orNull) {}

			/// <summary>
			/// Factory the base class can call to build an empty entity of this exact type.
			/// CreateRelatedCollection plays the same role for collections.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new ActivityAccountAssignment();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ActivityAccountAssignment>();
			}

			#region M3_fields_boilerplate
			public PropertyOperand CalcEngineReference
			{
				get { return GetProperty(2); }
			}

			public PropertyOperand ActivityId
			{
				get { return GetProperty(3); }
			}

			public PropertyOperand AccontId
			{
				get { return GetProperty(4); }
			}
			#endregion

			#region M3_relations_boilerplate
			/// <summary>
			/// Relation operands for the join through slot 3, with a null source. ActivityOrNull
			/// differs only in passing true for the orNull flag.
			/// </summary>
			public Activity.Operands Activity
			{
				get { return new Activity.Operands(GetProperty(3),  null,  false); }
			}

			public Activity.Operands ActivityOrNull
			{
				get { return new Activity.Operands(GetProperty(3),  null,  true); }
			}

			public Account.Operands Accont
			{
				get { return new Account.Operands(GetProperty(4),  null,  false); }
			}

			public Account.Operands AccontOrNull
			{
				get { return new Account.Operands(GetProperty(4),  null,  true); }
			}
			#endregion

			/// <summary>
			/// Passes only relation, source and orNull to the relation constructor. That
			/// constructor takes no singleton flag, so a clone is built the same way whether or not
			/// the original is Op.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new ActivityAccountAssignment.Operands(relation,  source,  orNull);
			}

			/// <summary>
			/// Creates the copy first and then passes it to filter, so the filter expression is
			/// written against the copy's own property operands. SetFilter is called on the copy,
			/// not on this.
			/// </summary>
			public ActivityAccountAssignment.Operands WithFilter(JoinFilter<ActivityAccountAssignment.Operands> filter)
			{
				ActivityAccountAssignment.Operands res = new ActivityAccountAssignment.Operands(relation, source, orNull);
				res.SetFilter(filter(res));
				return res;
			}

			/// <summary>
			/// Same copy-then-set pattern as WithFilter, applied to the lock hint.
			/// </summary>
			public ActivityAccountAssignment.Operands WithLock(TableLock lockHint)
			{
				ActivityAccountAssignment.Operands res = new ActivityAccountAssignment.Operands(relation, source, orNull);
				res.SetLockHint(lockHint);
				return res;
			}
        }
    }
}
