/*
 * Maps table TSPersonnelLedgerRegistration to an entity holding an employee key, a required time,
 * an optional end time and an optional personnel ledger id. A nested Operands class exposes the
 * same column ordinals for queries. An entity property and its operand share one index: EmpId and
 * the Emp relation both use ordinal 2, and Time uses 3. GetOperands returns the static singleton
 * Op for every entity. WithFilter and WithLock return new Operands, so that shared instance stays
 * as it is.
 */
#pragma warning disable 1591

namespace LanvoTo.Entities
{
	// Mapped to table "TSPersonnelLedgerRegistration"
	[global::PRITANEX.Shared.Orm.DataTableAttribute("TSPersonnelLedgerRegistration")]
	public  class PersonnelLedgerRegistration: global::PRITANEX.Shared.Orm.DataEntity
	{

		/// <summary>
		/// Hands back the shared static Op instead of a per-entity operands object.
		/// </summary>
		protected override global::PRITANEX.Shared.Orm.EntityOperands GetOperands() { return Op; }
		/// <summary>
		/// Made once through the internal constructor with isSingleton true. The new modifier hides
		/// the base member so the field has this Operands type.
		/// </summary>
		public static new readonly LanvoTo.Entities.PersonnelLedgerRegistration.Operands Op = new LanvoTo.Entities.PersonnelLedgerRegistration.Operands(true);
		/// <summary>
		/// Operands map ordinals 2 to 5 onto EmpId, Time, PersonnelLedgerId and Endtime; pk and
		/// rowVersion at 0 and 1 have none. Only EmpId has related-entity operands.
		/// </summary>
		public class Operands : global::PRITANEX.Shared.Orm.EntityOperands
		{

            /// <summary>
            /// Public construction yields a non-singleton instance.
            /// </summary>
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(PersonnelLedgerRegistration), isSingleton) { }
            /// <summary>
            /// Clone, WithFilter and WithLock use this constructor to rebuild an instance from its
            /// relation, source and orNull values.
            /// </summary>
            public Operands(global::PRITANEX.Shared.Orm.PropertyOperand relation, global::PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(PersonnelLedgerRegistration), relation, source, orNull) { }
            
            public override global::PRITANEX.Shared.Orm.DataEntity CreateEntity()
            {
                return new PersonnelLedgerRegistration();
            }
            
            public override global::PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
            {
                return new global::PRITANEX.Shared.Orm.RelatedCollection<PersonnelLedgerRegistration>();
            }


			// Property operands
			public global::PRITANEX.Shared.Orm.PropertyOperand EmpId { get { return GetProperty(2); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand Time { get { return GetProperty(3); } }
			/// <summary>
			/// PersonnelLedgerId gets a property operand only. No relation operand or related
			/// property is declared for it, matching its attribute below, which lacks IsForeign.
			/// </summary>
			public global::PRITANEX.Shared.Orm.PropertyOperand PersonnelLedgerId { get { return GetProperty(4); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand Endtime { get { return GetProperty(5); } }

			// Relation operands
			public LanvoTo.Entities.EmployeeOID.Operands Emp { get { return new LanvoTo.Entities.EmployeeOID.Operands(GetProperty(2), null, false); } }
			/// <summary>
			/// EmpOrNull differs from Emp only in passing orNull true. Each access builds a new
			/// EmployeeOID.Operands over ordinal 2 with a null source.
			/// </summary>
			public LanvoTo.Entities.EmployeeOID.Operands EmpOrNull { get { return new LanvoTo.Entities.EmployeeOID.Operands(GetProperty(2), null, true); } }

			/// <summary>
			/// Only relation, source and orNull are passed into the copy.
			/// </summary>
			public override global::PRITANEX.Shared.Orm.EntityOperands Clone() { return new Operands(relation, source, orNull); }


            // Filter creates a new Operands instance.
            // Only this instance and future join-chains can use the filter.
			new public Operands WithFilter(global::PRITANEX.Shared.Orm.JoinFilter<Operands> filter)
			{
                // A fresh instance keeps the filter off the shared Op and off the caller's
                // instance.
                var newOps = new Operands(relation, source, orNull);
                // The filter delegate is called with the new instance, so its condition is built
                // from that copy's operands.
                newOps.SetFilter(filter(newOps));
                return newOps;
            }

			// LockHint creates a new Operands instance.
			new public Operands WithLock(global::PRITANEX.Shared.Orm.TableLock lockHint)
			{
                // As in WithFilter, the lock hint goes on a new instance built from relation,
                // source and orNull, leaving this one as it was.
                var newOps = new Operands(relation, source, orNull);
                newOps.SetLockHint(lockHint);
                return newOps;
            }
		}

		// Mapped to column "pk"
		public static string CName_pk { get { return "pk"; } }
		/// <summary>
		/// Ordinal 0 identity key. It is read-only, like RowVersion below.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("pk", 0, typeof(int?),IsIdentity=true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		// Mapped to column "rowVersion"
		public static string CName_rowVersion { get { return "rowVersion"; } }
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?),IsRowVersion=true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		// Mapped to column "fk_empId"
		public static string CName_fk_empId { get { return "fk_empId"; } }
		/// <summary>
		/// Non-nullable foreign key to EmployeeOID. The Emp property and the Emp operands resolve
		/// through this same ordinal 2.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_empId", 2, typeof(int),IsForeign=true, ForeignType=typeof(EmployeeOID))]
		public int EmpId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

		// Mapped to column "time"
		public static string CName_time { get { return "time"; } }
		/// <summary>
		/// The column is typed int, not int?, yet it goes through NullableDateTimeConverter and
		/// surfaces as a non-nullable DateTime.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("time", 3, typeof(int),ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime Time { get { return GetConvertedValue<System.DateTime>(3); } set { SetConvertedValue(3, value); } }

		// Mapped to column "fk_personnelLedgerId"
		public static string CName_fk_personnelLedgerId { get { return "fk_personnelLedgerId"; } }
		/// <summary>
		/// The name starts with fk_, but the attribute sets neither IsForeign nor ForeignType. This
		/// is a plain nullable int with no related-entity accessor in this class.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_personnelLedgerId", 4, typeof(int?),IsNullable=true)]
		public int? PersonnelLedgerId { get { return GetValue<int?>(4); } set { SetValue<int?>(4, value); } }

		// Mapped to column "endtime"
		public static string CName_endtime { get { return "endtime"; } }
		/// <summary>
		/// Optional end time: an int? column exposed as DateTime? through the same converter as
		/// Time. It is read with GetConvertedValue, not GetValue.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("endtime", 5, typeof(int?),IsNullable=true,ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? Endtime { get { return GetConvertedValue<System.DateTime?>(5); } set { SetConvertedValue(5, value); } }

		/// <summary>
		/// Kept out of the debugger's variable view, so inspecting an entity does not call
		/// GetRelatedValue for the employee.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeOID Emp { get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2); } set { SetRelatedValue(2, value); } }

	}//class
}//ns

#pragma warning restore 1591
