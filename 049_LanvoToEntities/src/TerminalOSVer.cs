/*
 * Maps table TSTerminalOSVer to TerminalOSVer objects, holding a version string in slot 2 and an
 * optional byte array in slot 3 beside a read-only identity and row version. The layout matches
 * TerminalAppVer slot for slot, but Terminal refers to this type through slots 5 and 6. The two
 * collections and the four Operands links follow those keys back from a version row to Terminal.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	/// <remarks>
	/// Entity 'TerminalOSVer' following the tablename 'TSTerminalOSVer'.
	/// </remarks>
	[DataTable("TSTerminalOSVer")]
	public class TerminalOSVer : DataEntity
	{
		protected override EntityOperands GetOperands() { return Op; }
		public new static string CName_pk_terminalOSVerId { get { return "pk_terminalOSVerId"; } }
		[DataColumn("pk_terminalOSVerId", 0, typeof(int?), IsIdentity=true)]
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
		public static string CName_terminalOSVer { get { return "terminalOSVer"; } }
		[DataColumn("terminalOSVer", 2, typeof(string), MaxLength=50)]
		public string TerminalOSVerValue
		{
			get { return GetValue<string>(2); }
			set { SetValue<string>(2, value); }
		}
		public static string CName_prg { get { return "prg"; } }
		/// <summary>
		/// Nullable binary column, read and written whole as a byte array through slot 3.
		/// </summary>
		[DataColumn("prg", 3, typeof(byte[]), IsNullable=true, MaxLength=2147483647)]
		public byte[] Prg
		{
			get { return GetValue<byte[]>(3); }
			set { SetValue<byte[]>(3, value); }
		}


		/// <summary>
		/// The two collections differ only in the Terminal operand they pass, PrimaryOSVerId for
		/// slot 5 or SecondaryOSVerId for slot 6, so each one reflects a single foreign key.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Terminal> TerminalByPrimaryOSVerId { get { return GetRelatedValues<Terminal, Terminal.Operands>(Terminal.Op.PrimaryOSVerId); } }
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Terminal> TerminalBySecondaryOSVerId { get { return GetRelatedValues<Terminal, Terminal.Operands>(Terminal.Op.SecondaryOSVerId); } }


		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(TerminalOSVer), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(TerminalOSVer), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new TerminalOSVer(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<TerminalOSVer>(); }
			public PropertyOperand TerminalOSVerValue { get { return GetProperty(2); } }
			public PropertyOperand Prg { get { return GetProperty(3); } }

			/// <summary>
			/// This instance is passed as source and the Terminal foreign-key operand as relation;
			/// the OrNull forms set orNull to true.
			/// </summary>
			public Terminal.Operands TerminalByPrimaryOSVerId { get { return new Terminal.Operands(Terminal.Op.PrimaryOSVerId, this, false); } }
			public Terminal.Operands TerminalOrNullByPrimaryOSVerId { get { return new Terminal.Operands(Terminal.Op.PrimaryOSVerId, this, true); } }
			public Terminal.Operands TerminalBySecondaryOSVerId { get { return new Terminal.Operands(Terminal.Op.SecondaryOSVerId, this, false); } }
			public Terminal.Operands TerminalOrNullBySecondaryOSVerId { get { return new Terminal.Operands(Terminal.Op.SecondaryOSVerId, this, true); } }

			/// <summary>
			/// Fresh copies from relation, source and orNull; WithFilter hands the copy to the
			/// delegate before storing its result with SetFilter.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
			public Operands WithFilter(JoinFilter<Operands> filter) { Operands o = new Operands(relation, source, orNull); o.SetFilter(filter(o)); return o; }

			public Operands WithLock(TableLock lockHint) { Operands o = new Operands(relation, source, orNull); o.SetLockHint(lockHint); return o; }
		}
	}
}
