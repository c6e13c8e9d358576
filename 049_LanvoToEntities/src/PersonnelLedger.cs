#pragma warning disable 1591

namespace LanvoTo.Entities
{
	// Mapped to table "TSPersonnelLedger"
	[global::PRITANEX.Shared.Orm.DataTableAttribute("TSPersonnelLedger")]
	public  class PersonnelLedger: global::PRITANEX.Shared.Orm.DataEntity
	{

		/// <summary>
		/// Every PersonnelLedger instance returns the one static Op, so operands are shared across
		/// entities rather than built per entity.
		/// </summary>
		protected override global::PRITANEX.Shared.Orm.EntityOperands GetOperands() { return Op; }
		/// <summary>
		/// This is the only instance made with isSingleton true, through the internal constructor.
		/// The new modifier hides the inherited member of the same name, so PersonnelLedger.Op is
		/// typed to this Operands class.
		/// </summary>
		public static new readonly LanvoTo.Entities.PersonnelLedger.Operands Op = new LanvoTo.Entities.PersonnelLedger.Operands(true);
		/// <summary>
		/// This class is the query-side mirror of the entity: each getter hands out a
		/// PropertyOperand or related Operands keyed by the column ordinal the entity property
		/// uses. For example, Op.StartTime calls GetProperty(4), the ordinal of column startTime.
		/// Ordinals 0 and 1 (pk and rowVersion) get no operand here.
		/// </summary>
		public class Operands : global::PRITANEX.Shared.Orm.EntityOperands
		{

            /// <summary>
            /// Public parameterless construction always gives a non-singleton instance.
            /// </summary>
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(PersonnelLedger), isSingleton) { }
            /// <summary>
            /// Clone, WithFilter and WithLock reuse this relation constructor, passing the current
            /// relation, source and orNull straight back in.
            /// </summary>
            public Operands(global::PRITANEX.Shared.Orm.PropertyOperand relation, global::PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(PersonnelLedger), relation, source, orNull) { }
            
            public override global::PRITANEX.Shared.Orm.DataEntity CreateEntity()
            {
                // Returns a new, empty PersonnelLedger, so callers of the base CreateEntity get
                // this concrete type.
                return new PersonnelLedger();
            }
            
            public override global::PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
            {
                return new global::PRITANEX.Shared.Orm.RelatedCollection<PersonnelLedger>();
            }




			// Property operands
			public global::PRITANEX.Shared.Orm.PropertyOperand Name { get { return GetProperty( 2); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand Details { get { return GetProperty( 3); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand StartTime { get { return GetProperty( 4); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand EndTime { get { return GetProperty( 5); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand CreatedTime { get { return GetProperty( 6); } }

			// Relation operands
			public global::PRITANEX.Shared.Orm.PropertyOperand CompanyId { get { return GetProperty(7); } }

			// Related entity operands
			public Company.Operands Company { get { return new Company.Operands(GetProperty(7), null, false); } }
			/// <summary>
			/// CompanyOrNull differs from Company only in passing orNull true. Both follow ordinal
			/// 7 (fk_company), pass null as source, and build a new Company.Operands on every
			/// access, so nothing is cached.
			/// </summary>
			public Company.Operands CompanyOrNull { get { return new Company.Operands(GetProperty(7), null, true); } }
			/// <summary>
			/// Copies only relation, source and orNull into a new instance; nothing else is handed
			/// to the new object by this call.
			/// </summary>
			public override global::PRITANEX.Shared.Orm.EntityOperands Clone() { return new Operands(relation, source, orNull); }


            // Filter creates a new Operands instance.
            // Only this instance and future join-chains can use the filter.
			new public Operands WithFilter(global::PRITANEX.Shared.Orm.JoinFilter<Operands> filter)
			{
                // The copy is built from relation, source and orNull only, so this method leaves
                // the instance it is called on, including the shared Op, unchanged.
                var newOps = new Operands(relation, source, orNull);
                // The delegate receives the new instance, so the property operands it reads to
                // form the condition belong to that copy, not to the caller's.
                newOps.SetFilter(filter(newOps));
                return newOps;
            }

			// LockHint creates a new Operands instance.
			new public Operands WithLock(global::PRITANEX.Shared.Orm.TableLock lockHint)
			{
                // As in WithFilter, the lock hint is applied to a new instance, and the current
                // one keeps whatever hint it had.
                var newOps = new Operands(relation, source, orNull);
                newOps.SetLockHint(lockHint);
                return newOps;
            }
		}

		// Mapped to column "pk"
		public static string CName_pk { get { return "pk"; } }
		/// <summary>
		/// Identity key at ordinal 0. Id has no setter here, so this class only reads it through
		/// GetValue.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("pk", 0, typeof(int?),IsIdentity=true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		// Mapped to column "rowVersion"
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>
		/// Row version at ordinal 1 is likewise read-only on the entity.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?),IsRowVersion=true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		// Mapped to column "name"
		public static string CName_name { get { return "name"; } }
		/// <summary>
		/// Name at ordinal 2 is not marked IsNullable, unlike details, and MaxLength caps it at 32
		/// characters.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("name", 2, typeof(string),MaxLength=32)]
		public string Name { get { return GetValue<string>(2); } set { SetValue<string>(2, value); } }

		// Mapped to column "details"
		public static string CName_details { get { return "details"; } }
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("details", 3, typeof(string),IsNullable=true,MaxLength=1073741823)]
		public string Details { get { return GetValue<string>(3); } set { SetValue<string>(3, value); } }

		// Mapped to column "startTime"
		public static string CName_startTime { get { return "startTime"; } }
		/// <summary>
		/// The stored column type is int? while the property is DateTime?. The
		/// NullableDateTimeConverter named here sits between the two, which is why the accessors
		/// use GetConvertedValue and SetConvertedValue instead of GetValue.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("startTime", 4, typeof(int?),IsNullable=true,ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? StartTime { get { return GetConvertedValue<System.DateTime?>(4); } set { SetConvertedValue(4, value); } }

		// Mapped to column "endTime"
		public static string CName_endTime { get { return "endTime"; } }
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("endTime", 5, typeof(int?),IsNullable=true,ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? EndTime { get { return GetConvertedValue<System.DateTime?>(5); } set { SetConvertedValue(5, value); } }

		// Mapped to column "createdTime"
		public static string CName_createdTime { get { return "createdTime"; } }
		/// <summary>
		/// Same int?-backed converted column as startTime, but the property is declared as
		/// non-nullable DateTime and read with GetConvertedValue&lt;DateTime&gt;.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("createdTime", 6, typeof(int?),IsNullable=true,ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime CreatedTime { get { return GetConvertedValue<System.DateTime>(6); } set { SetConvertedValue(6, value); } }

		// Mapped to column "fk_company"
		public static string CName_fk_company { get { return "fk_company"; } }
		/// <summary>
		/// Non-nullable foreign key to Company at ordinal 7. The Company property below and the
		/// Company operands both resolve through this same ordinal.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_company", 7, typeof(int),IsForeign=true, ForeignType=typeof(Company))]
		public int CompanyId { get { return GetValue<int>(7); } set { SetValue<int>(7, value); } }

		/// <summary>
		/// Hidden from the debugger's variable view, so inspecting an entity does not evaluate
		/// GetRelatedValue for the related Company.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public Company Company { get { return GetRelatedValue<Company, Company.Operands>(7); } set { SetRelatedValue(7, value); } }

	}//class
}//ns

#pragma warning restore 1591
