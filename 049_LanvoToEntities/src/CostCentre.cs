/*
 * Maps rows of the TSCostCentre table to CostCentre objects and supplies an Operands type for
 * building queries over them. Each column property reads or writes the value slot whose ordinal is
 * given in its DataColumnAttribute. The CName_ properties return the same column names as plain
 * strings, so a renamed column has to change in both places. The link to OUHistory is keyed on
 * OUHistory's CostCentreId operand, both in the entity collection and in the Operands join
 * properties.
 */
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.Entities
{
	[DataTableAttribute("TSCostCentre")]
	public class CostCentre : DataEntity 
	{
		protected override EntityOperands GetOperands() { return Op; }

		public static string CName_pk { get { return "pk"; } }
		/// <summary>
		/// Id and RowVersion have only getters, so code here cannot assign the identity or
		/// row-version values. Slots 0 and 1 match the ordinals in their attributes.
		/// </summary>
		[DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		public static string CName_name { get { return "name"; } }
		[DataColumnAttribute("name", 2, typeof(string), MaxLength = 500)]
		public string Name
		{
			get { return GetValue<string>(2); }
			set { SetValue<string>(2, value); }
		}

		public static string CName_details { get { return "details"; } }
		[DataColumnAttribute("details", 3, typeof(string), MaxLength = 1073741823, IsNullable = true)]
		public string Details
		{
			get { return GetValue<string>(3); }
			set { SetValue<string>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<OUHistory> OUHistoryByCostCentre 
		{ 
			get 
			{ 
				// Finds OUHistory rows through OUHistory's CostCentreId operand, so the key for
				// this link lives on the OUHistory side rather than in a column of this entity.
				return GetRelatedValues<OUHistory,OUHistory.Operands>(OUHistory.Op.CostCentreId);
			} 
		}

		/// <summary>
		/// Built with isSingleton true. The public parameterless constructor passes false, so
		/// instances made with new Operands() are separate from this shared one.
		/// </summary>
		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands 
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(CostCentre), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(CostCentre), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new CostCentre(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<CostCentre>(); }

			public PropertyOperand Name { get { return GetProperty(2); } }
			public PropertyOperand Details { get { return GetProperty(3); } }

			public OUHistory.Operands OUHistoryByCostCentre
			{
				get { return new OUHistory.Operands(OUHistory.Op.CostCentreId, this, false); }
			}
			public OUHistory.Operands OUHistoryOrNullByCostCentre
			{
				get { return new OUHistory.Operands(OUHistory.Op.CostCentreId, this, true); }
			}

			public override EntityOperands Clone() { return new CostCentre.Operands(relation, source, orNull); }

			/// <summary>
			/// Works on a fresh copy built from relation, source and orNull, and hands that copy to
			/// the delegate. The filter is set on the copy only, so the instance it was called on,
			/// such as the shared Op, is not changed by this method.
			/// </summary>
			public CostCentre.Operands WithFilter(JoinFilter<CostCentre.Operands> filter) 
			{ 
				var op = new CostCentre.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}
			public CostCentre.Operands WithLock(TableLock lockHint) 
			{ 
				var op = new CostCentre.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}


	}
}
