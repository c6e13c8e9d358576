/*
 * Maps a row of table TSActivityResourceRequirement to an entity and builds query operands over
 * the same columns. The entity part reads and writes values by ordinal, 0 to 7, through the
 * DataEntity base. The nested Operands class exposes those same ordinals as PropertyOperand
 * values. Each foreign key, at ordinal 5 for Activity and ordinal 6 for EmployeeOID, appears
 * twice: as a raw id and as a related entity or operand set. The reverse link to
 * ActivityResourceRequirementCompencyAssignment is built from that type's
 * ActivityResourceRequirementId operand.
 */
using PRITANEX.Shared.Converters;
using PRITANEX.Shared.Orm;
using System;
using System.Diagnostics;

namespace LanvoTo.Entities
{
    /// <summary> Requirement for activity resource (compency assignment). </summary>
    [DataTable("TSActivityResourceRequirement")]
    public partial class ActivityResourceRequirement : DataEntity
    {
        #region Optimization -- conversions

        /// <summary>
        /// Returns the shared static Op instead of a new Operands, so every instance of this entity
        /// uses one operand set.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Shared operand set built with isSingleton true; the public constructors below always
        /// produce non-singleton sets.
        /// </summary>
        public static readonly Operands Op = new Operands(true);

        public class Operands : EntityOperands
        {
            /// <summary>
            /// Standalone, non-singleton operand set for ad hoc queries.
            /// </summary>
            public Operands() : this(false) { }

            internal Operands(bool isSingleton) :
                base(typeof(ActivityResourceRequirement), isSingleton)
            {
            }

            /// <summary>
            /// Used by the navigation properties. Forward links pass the foreign-key operand with a
            /// null source, and reverse links pass the child's key operand with the parent set as
            /// source. Passing true for orNull gives the OrNull variants.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source,
                bool orNull) :
                base(typeof(ActivityResourceRequirement), relation, source, orNull)
            {
            }

            /// <summary>
            /// Lets generic code that holds only an EntityOperands create an entity of this
            /// concrete type.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new ActivityResourceRequirement();
            }

            /// <summary>
            /// Typed collection counterpart of CreateEntity, for related-value lists of this
            /// entity.
            /// </summary>
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<ActivityResourceRequirement>();
            }

            /// <summary>
            /// Ordinal 2 matches the DataColumn index of the from column; each following operand
            /// property uses its own column's index in the same way.
            /// </summary>
            public PropertyOperand From
            {
                get { return GetProperty(2); }
            }

            public PropertyOperand To
            {
                get { return GetProperty(3); }
            }

            public PropertyOperand Length
            {
                get { return GetProperty(4); }
            }

            public PropertyOperand ActivityId
            {
                get { return GetProperty(5); }
            }

            public PropertyOperand Oid_EmpIdOperatorId
            {
                get { return GetProperty(6); }
            }

            public PropertyOperand CreatedTime
            {
                get { return GetProperty(7); }
            }

            /// <summary>
            /// Forward join to Activity keyed on ordinal 5 (fk_activity) with a null source;
            /// ActivityOrNull below differs only in passing true as orNull.
            /// </summary>
            public Activity.Operands Activity
            {
                get { return new Activity.Operands(GetProperty(5), null, false); }
            }

            public Activity.Operands ActivityOrNull
            {
                get { return new Activity.Operands(GetProperty(5), null, true); }
            }

            /// <summary>
            /// Same forward-join pattern for the operator foreign key at ordinal 6.
            /// </summary>
            public EmployeeOID.Operands Oid_EmpIdOperator
            {
                get { return new EmployeeOID.Operands(GetProperty(6), null, false); }
            }

            public EmployeeOID.Operands Oid_EmpIdOperatorOrNull
            {
                get { return new EmployeeOID.Operands(GetProperty(6), null, true); }
            }

            /// <summary>
            /// Reverse join: the relation is the child's ActivityResourceRequirementId operand and
            /// this set is the source, giving assignments that point at the requirements selected
            /// here.
            /// </summary>
            public ActivityResourceRequirementCompencyAssignment.Operands ActivityResourceRequirementCompencyAssignmentByActivityResourceRequirement
            {
                get { return new ActivityResourceRequirementCompencyAssignment.Operands(ActivityResourceRequirementCompencyAssignment.Op.ActivityResourceRequirementId, this, false); }
            }

            public ActivityResourceRequirementCompencyAssignment.Operands ActivityResourceRequirementCompencyAssignmentOrNullByActivityResourceRequirement
            {
                get { return new ActivityResourceRequirementCompencyAssignment.Operands(ActivityResourceRequirementCompencyAssignment.Op.ActivityResourceRequirementId, this, true); }
            }

            /// <summary>
            /// Rebuilt from relation, source and orNull, so a clone of the singleton Op is a
            /// non-singleton set.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// The copy is built first and handed to filter, so the filter expression is written
            /// against the copy's operands; this instance is not changed.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                Operands operands = new Operands(relation, source, orNull);
                operands.SetFilter(filter(operands));
                return operands;
            }

            /// <summary>
            /// Like WithFilter, returns a new set carrying the lock hint and leaves this one
            /// untouched.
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

    /// <summary> Requirement for activity resource (compency assignment). </summary>
    public partial class ActivityResourceRequirement
    {
        #region Columns

        /// <summary>
        /// Column-name properties repeat the DataColumn names, so callers can name columns without
        /// string literals.
        /// </summary>
        public static string CName_pk
        {
            get { return "pk"; }
        }

        /// <summary>
        /// Identity key at ordinal 0, exposed with a getter only.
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

        /// <summary>
        /// Row version at ordinal 1; like Id, it cannot be assigned through this property.
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            get { return GetValue<int?>(1); }
        }

        public static string CName_from
        {
            get { return "from"; }
        }

        /// <summary>
        /// The column is a nullable int, but it is exposed as DateTime. Reads and writes pass
        /// through NullableDateTimeConverter by way of GetConvertedValue and SetConvertedValue, not
        /// GetValue.
        /// </summary>
        [DataColumn("from", 2, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime From
        {
            get { return GetConvertedValue<DateTime>(2); }
            set { SetConvertedValue<DateTime>(2, value); }
        }

        public static string CName_to
        {
            get { return "to"; }
        }

        [DataColumn("to", 3, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime To
        {
            get { return GetConvertedValue<DateTime>(3); }
            set { SetConvertedValue<DateTime>(3, value); }
        }

        public static string CName_length
        {
            get { return "length"; }
        }

        /// <summary>
        /// Plain required int with no converter.
        /// </summary>
        [DataColumn("length", 4, typeof(int))]
        public int Length
        {
            get { return GetValue<int>(4); }
            set { SetValue<int>(4, value); }
        }

        public static string CName_fk_activity
        {
            get { return "fk_activity"; }
        }

        /// <summary>
        /// Required foreign key; the Activity property below uses the same ordinal 5, so the id and
        /// the related entity address one column.
        /// </summary>
        [DataColumn("fk_activity", 5, typeof(int), IsForeign = true, ForeignType = typeof(Activity))]
        public int ActivityId
        {
            get { return GetValue<int>(5); }
            set { SetValue<int>(5, value); }
        }


        /// <summary>
        /// Hidden from debugger views so that inspecting the entity does not evaluate this
        /// related-entity getter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Activity Activity
        {
            get { return GetRelatedValue<Activity, Activity.Operands>(5); }
            set { SetRelatedValue<Activity>(5, value); }
        }


        public static string CName_fk_oid_EmpIdOperator
        {
            get { return "fk_oid_EmpIdOperator"; }
        }

        /// <summary>
        /// Nullable foreign key, unlike ActivityId, so a requirement may have no operator.
        /// </summary>
        [DataColumn("fk_oid_EmpIdOperator", 6, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(EmployeeOID))]
        public int? Oid_EmpIdOperatorId
        {
            get { return GetValue<int?>(6); }
            set { SetValue<int?>(6, value); }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_EmpIdOperator
        {
            get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(6); }
            set { SetRelatedValue<EmployeeOID>(6, value); }
        }

        public static string CName_createdTime
        {
            get { return "createdTime"; }
        }

        /// <summary>
        /// Same int-to-DateTime conversion as From and To.
        /// </summary>
        [DataColumn("createdTime", 7, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime CreatedTime
        {
            get { return GetConvertedValue<DateTime>(7); }
            set { SetConvertedValue<DateTime>(7, value); }
        }


        #endregion

        #region Navigation

        /// <summary>
        /// Reverse navigation: assignments whose ActivityResourceRequirementId links back to this
        /// row, fetched through the child's Op operand.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ActivityResourceRequirementCompencyAssignment> ActivityResourceRequirementCompencyAssignmentByActivityResourceRequirement
        {
            get { return GetRelatedValues<ActivityResourceRequirementCompencyAssignment, ActivityResourceRequirementCompencyAssignment.Operands>(ActivityResourceRequirementCompencyAssignment.Op.ActivityResourceRequirementId); }
        }

        #endregion

    }
}
