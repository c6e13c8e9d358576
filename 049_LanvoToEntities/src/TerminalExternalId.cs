/*
 * Maps table TSTerminalExternalId, where each row links a Terminal (slot 4) to a string ExternalId
 * of at most 50 characters under an ExternalSystem (slot 2). The entity and its Operands also
 * implement IExternalIdentifierEntity and IExternalIdentifierOperands, so code written against
 * those interfaces can take this type. Terminal's TerminalExternalIdByTerminal collection and
 * Operands both use this type's static Op.TerminalId as their key, which ties the two classes
 * together.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	/// <remarks>
	/// Entity 'TerminalExternalId' following the tablename 'TSTerminalExternalId'.
	/// </remarks>
	[DataTable("TSTerminalExternalId")]
	public class TerminalExternalId : DataEntity, IExternalIdentifierEntity
	{
		protected override EntityOperands GetOperands() { return Op; }
		/// <summary>
		/// The key column here is pk_map rather than a name ending in Id; CName_pk_map is the
		/// string to use wherever that name is needed.
		/// </summary>
		public new static string CName_pk_map { get { return "pk_map"; } }
		[DataColumn("pk_map", 0, typeof(int?), IsIdentity=true)]
		public override int? Id
		{
			get { return GetValue<int?>(0); }
		}
		public new static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
		public override int? RowVersion
		{
			get { return GetValue<int?>(1); }
		}
		public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }
		[DataColumn("fk_externalSystem", 2, typeof(int), IsForeign=true, ForeignType=typeof(ExternalSystem))]
		public int ExternalSystemId
		{
			get { return GetValue<int>(2); }
			set { SetValue<int>(2, value); }
		}
		public static string CName_externalId { get { return "externalId"; } }
		/// <summary>
		/// Required string slot; the attribute declares no IsNullable, unlike Description on
		/// Terminal.
		/// </summary>
		[DataColumn("externalId", 3, typeof(string), MaxLength=50)]
		public string ExternalId
		{
			get { return GetValue<string>(3); }
			set { SetValue<string>(3, value); }
		}
		public static string CName_fk_Terminal { get { return "fk_Terminal"; } }
		/// <summary>
		/// Required int foreign key. Terminal passes the Op.TerminalId operand for this slot both
		/// to GetRelatedValues and to its reverse Operands, so renumbering slot 4 affects both
		/// classes.
		/// </summary>
		[DataColumn("fk_Terminal", 4, typeof(int), IsForeign=true, ForeignType=typeof(Terminal))]
		public int TerminalId
		{
			get { return GetValue<int>(4); }
			set { SetValue<int>(4, value); }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public ExternalSystem ExternalSystem
		{
			get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
			set { SetRelatedValue<ExternalSystem>(2, value); }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Terminal Terminal
		{
			get { return GetRelatedValue<Terminal, Terminal.Operands>(4); }
			set { SetRelatedValue<Terminal>(4, value); }
		}


		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands, IExternalIdentifierOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(TerminalExternalId), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(TerminalExternalId), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new TerminalExternalId(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<TerminalExternalId>(); }
			public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
			public PropertyOperand ExternalId { get { return GetProperty(3); } }
			public PropertyOperand TerminalId { get { return GetProperty(4); } }

			/// <summary>
			/// Forward links built with a null source; the OrNull forms pass true as orNull and are
			/// otherwise the same.
			/// </summary>
			public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
			public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }
			public Terminal.Operands Terminal { get { return new Terminal.Operands(GetProperty(4), null, false); } }
			public Terminal.Operands TerminalOrNull { get { return new Terminal.Operands(GetProperty(4), null, true); } }

			/// <summary>
			/// As in the other entities, these construct new Operands from relation, source and
			/// orNull and never modify the receiver, so chaining on the static Op is harmless.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
			public Operands WithFilter(JoinFilter<Operands> filter) { Operands o = new Operands(relation, source, orNull); o.SetFilter(filter(o)); return o; }

			public Operands WithLock(TableLock lockHint) { Operands o = new Operands(relation, source, orNull); o.SetLockHint(lockHint); return o; }
		}
	}
}
