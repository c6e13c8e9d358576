/*
 * Maps TSActivityResourceRequirementCompencyAssignment, a link row that joins one
 * ActivityResourceRequirement to one Competency. It does so through two required int foreign keys
 * at ordinals 2 and 3. The entity part reads and writes those ordinals through DataEntity. The
 * nested Operands exposes them for queries and builds a join operand set for each parent.
 * ActivityResourceRequirement uses this type's Op.ActivityResourceRequirementId as the relation
 * for its reverse collection, so ordinal 2 here is what that navigation joins on.
 */
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
    /// <summary> Requirement of a compency to satisfy a activity resource reqirement. </summary>
    [DataTable("TSActivityResourceRequirementCompencyAssignment")]
    public partial class ActivityResourceRequirementCompencyAssignment : DataEntity
    {
        #region Optimization -- conversions

        /// <summary>
        /// Hands back the shared static Op, so all instances share one operand set.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Singleton operand set; ActivityResourceRequirement reads its
        /// ActivityResourceRequirementId property to build the reverse join.
        /// </summary>
        public static readonly Operands Op = new Operands(true);

        public class Operands : EntityOperands
        {
            public Operands() : this(false) { }

            internal Operands(bool isSingleton) :
                base(typeof(ActivityResourceRequirementCompencyAssignment), isSingleton)
            {
            }

            /// <summary>
            /// Relation-based constructor used by the joins below and by
            /// ActivityResourceRequirement's reverse navigation, which passes its own operand set
            /// as source.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source,
                bool orNull) :
                base(typeof(ActivityResourceRequirementCompencyAssignment), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new ActivityResourceRequirementCompencyAssignment();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<ActivityResourceRequirementCompencyAssignment>();
            }

            /// <summary>
            /// Ordinal 2, matching fk_activityResourceRequirement; this is the relation operand the
            /// parent type joins through.
            /// </summary>
            public PropertyOperand ActivityResourceRequirementId
            {
                get { return GetProperty(2); }
            }

            public PropertyOperand CompetencyId
            {
                get { return GetProperty(3); }
            }

            /// <summary>
            /// Forward join to the requirement keyed on ordinal 2 with a null source; the OrNull
            /// variant differs only in passing true.
            /// </summary>
            public ActivityResourceRequirement.Operands ActivityResourceRequirement
            {
                get { return new ActivityResourceRequirement.Operands(GetProperty(2), null, false); }
            }

            public ActivityResourceRequirement.Operands ActivityResourceRequirementOrNull
            {
                get { return new ActivityResourceRequirement.Operands(GetProperty(2), null, true); }
            }

            /// <summary>
            /// Forward join to Competency keyed on ordinal 3, built the same way.
            /// </summary>
            public Competency.Operands Competency
            {
                get { return new Competency.Operands(GetProperty(3), null, false); }
            }

            public Competency.Operands CompetencyOrNull
            {
                get { return new Competency.Operands(GetProperty(3), null, true); }
            }

            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// Creates the copy, lets filter build an expression over the copy's operands, and
            /// returns the copy without changing this instance.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                Operands operands = new Operands(relation, source, orNull);
                operands.SetFilter(filter(operands));
                return operands;
            }

            /// <summary>
            /// Returns a new set carrying the lock hint; this instance is not changed.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                Operands operands = new Operands(relation, source, orNull);
                operands.SetLockHint(lockHint);
                return operands;
            }
        }

        #endregion
    }

    /// <summary> Requirement of a compency to satisfy a activity resource reqirement. </summary>
    public partial class ActivityResourceRequirementCompencyAssignment
    {
        #region Columns

        public static string CName_pk
        {
            get { return "pk"; }
        }

        /// <summary>
        /// Identity key at ordinal 0, read-only through this property.
        /// </summary>
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id
        {
            get { return GetValue<int?>(0); }
        }

        public static string CName_rowVersion
        {
            get { return "rowVersion"; }
        }

        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            get { return GetValue<int?>(1); }
        }

        public static string CName_fk_activityResourceRequirement
        {
            get { return "fk_activityResourceRequirement"; }
        }

        /// <summary>
        /// Required link to the parent requirement; it shares ordinal 2 with the
        /// ActivityResourceRequirement property below.
        /// </summary>
        [DataColumn("fk_activityResourceRequirement", 2, typeof(int), IsForeign = true, ForeignType = typeof(ActivityResourceRequirement))]
        public int ActivityResourceRequirementId
        {
            get { return GetValue<int>(2); }
            set { SetValue<int>(2, value); }
        }


        /// <summary>
        /// Hidden from debugger views so inspecting the entity does not evaluate the related-entity
        /// getter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ActivityResourceRequirement ActivityResourceRequirement
        {
            get { return GetRelatedValue<ActivityResourceRequirement, ActivityResourceRequirement.Operands>(2); }
            set { SetRelatedValue<ActivityResourceRequirement>(2, value); }
        }


        public static string CName_fk_competency
        {
            get { return "fk_competency"; }
        }

        /// <summary>
        /// Required link to the competency; it shares ordinal 3 with the Competency property below.
        /// </summary>
        [DataColumn("fk_competency", 3, typeof(int), IsForeign = true, ForeignType = typeof(Competency))]
        public int CompetencyId
        {
            get { return GetValue<int>(3); }
            set { SetValue<int>(3, value); }
        }


        /// <summary>
        /// Related Competency for ordinal 3, hidden from the debugger like the other related-entity
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Competency Competency
        {
            get { return GetRelatedValue<Competency, Competency.Operands>(3); }
            set { SetRelatedValue<Competency>(3, value); }
        }


        #endregion
    }
}
