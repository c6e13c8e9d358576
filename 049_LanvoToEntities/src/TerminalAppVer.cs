/*
 * Maps table TSTerminalAppVer to TerminalAppVer objects: a version string in slot 2 and an
 * optional byte array in slot 3, with identity and row version in slots 0 and 1 exposed read-only.
 * It has no foreign keys of its own. Terminal points to it twice, through slots 7 and 8, and the
 * two collections here follow those keys back. Operands lets a query start from this type or walk
 * to Terminal along either key.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	/// <remarks>
	/// Entity 'TerminalAppVer' following the tablename 'TSTerminalAppVer'.
	/// </remarks>
	[DataTable("TSTerminalAppVer")]
	public class TerminalAppVer : DataEntity
	{
		protected override EntityOperands GetOperands() { return Op; }
		public new static string CName_pk_terminalAppVerId { get { return "pk_terminalAppVerId"; } }
		[DataColumn("pk_terminalAppVerId", 0, typeof(int?), IsIdentity=true)]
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
		public static string CName_terminalAppVer { get { return "terminalAppVer"; } }
		/// <summary>
		/// The property is named TerminalAppVerValue while the column is terminalAppVer, which the
		/// CName_terminalAppVer string holds. The attribute makes it non-nullable with a MaxLength
		/// of 50.
		/// </summary>
		[DataColumn("terminalAppVer", 2, typeof(string), MaxLength=50)]
		public string TerminalAppVerValue
		{
			get { return GetValue<string>(2); }
			set { SetValue<string>(2, value); }
		}
		public static string CName_prg { get { return "prg"; } }
		[DataColumn("prg", 3, typeof(byte[]), IsNullable=true, MaxLength=2147483647)]
		public byte[] Prg
		{
			get { return GetValue<byte[]>(3); }
			set { SetValue<byte[]>(3, value); }
		}


		/// <summary>
		/// Each collection passes a different Terminal operand, PrimvaryApplicationVerId or
		/// SecondaryApplicationVerId. One version row therefore has two separate collections,
		/// depending on which slot refers to it.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Terminal> TerminalByPrimvaryApplicationVerId { get { return GetRelatedValues<Terminal, Terminal.Operands>(Terminal.Op.PrimvaryApplicationVerId); } }
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Terminal> TerminalBySecondaryApplicationVerId { get { return GetRelatedValues<Terminal, Terminal.Operands>(Terminal.Op.SecondaryApplicationVerId); } }


		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(TerminalAppVer), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(TerminalAppVer), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new TerminalAppVer(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<TerminalAppVer>(); }
			public PropertyOperand TerminalAppVerValue { get { return GetProperty(2); } }
			public PropertyOperand Prg { get { return GetProperty(3); } }

			/// <summary>
			/// Reverse joins from a version to Terminal: this instance becomes the source and the
			/// chosen Terminal foreign key becomes the relation. The OrNull variants differ only in
			/// setting orNull to true.
			/// </summary>
			public Terminal.Operands TerminalByPrimvaryApplicationVerId { get { return new Terminal.Operands(Terminal.Op.PrimvaryApplicationVerId, this, false); } }
			public Terminal.Operands TerminalOrNullByPrimvaryApplicationVerId { get { return new Terminal.Operands(Terminal.Op.PrimvaryApplicationVerId, this, true); } }
			public Terminal.Operands TerminalBySecondaryApplicationVerId { get { return new Terminal.Operands(Terminal.Op.SecondaryApplicationVerId, this, false); } }
			public Terminal.Operands TerminalOrNullBySecondaryApplicationVerId { get { return new Terminal.Operands(Terminal.Op.SecondaryApplicationVerId, this, true); } }

			/// <summary>
			/// Each of these builds a new Operands from relation, source and orNull, so the
			/// receiver is never modified. WithFilter hands the copy to the delegate before storing
			/// its result.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
			public Operands WithFilter(JoinFilter<Operands> filter) { Operands o = new Operands(relation, source, orNull); o.SetFilter(filter(o)); return o; }

			public Operands WithLock(TableLock lockHint) { Operands o = new Operands(relation, source, orNull); o.SetLockHint(lockHint); return o; }
		}
	}
}
