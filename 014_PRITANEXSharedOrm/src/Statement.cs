/*
 * Holds select, update, insert and delete statements plus the join and table nodes as plain data,
 * most of them compared by structure. Equality ignores the values of non-constant literals, so
 * statements built alike match. CaptureLiterals opens a per-thread scope. While it is open, an
 * Equals call between a statement with named literals and one still holding values collects those
 * values by parameter name. A caller opens the scope, runs the comparison and disposes the scope,
 * all on one thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRITANEX.Shared.Orm
{
	public abstract class Statement
	{
		public abstract StatementType StatementType { get; }

		/// <summary>
		/// One scope per thread: ThreadStatic keeps captures on parallel threads apart, and null
		/// means nothing is being captured.
		/// </summary>
		[ThreadStatic]
		static StatementLiteralCaptureScope literalScope;

		/// <summary>
		/// Only one capture may be open on a thread, so a nested call throws even before the
		/// argument is checked. The returned scope must be disposed before the next capture can
		/// start.
		/// </summary>
		public static StatementLiteralCaptureScope CaptureLiterals(IDictionary<string, object> literals)
		{
			if (literalScope != null)
			{
				throw new NotSupportedException("Already capturing literals.");
			}
			if (literals == null) throw new ArgumentNullException("literals");
			return literalScope = new StatementLiteralCaptureScope(literals);
		}

		internal static void ResetLiteralCaptureScope()
		{
			literalScope = null;
		}

		/// <summary>
		/// Reached from literal comparison; with no open scope the value is dropped without error.
		/// </summary>
		internal static void ReportLiteral(string name, object value)
		{
			if (literalScope != null) literalScope.AddLiteral(name, value);
		}

		/// <summary>
		/// Starts at -1 for every statement, and only code in this assembly can set it.
		/// </summary>
		internal int BatchIndex { get; set; }

		protected Statement()
		{
			this.BatchIndex = -1;
		}
	}


	public class StatementLiteralCaptureScope : IDisposable
	{
		IDictionary<string, object> values;

		internal StatementLiteralCaptureScope(IDictionary<string, object> values)
		{
			this.values = values;
		}

		/// <summary>
		/// Uses the indexer, so a name reported twice keeps the last value instead of throwing.
		/// </summary>
		internal void AddLiteral(string name, object value)
		{
			values[name] = value;
		}

		/// <summary>
		/// Clears the slot of the calling thread, whichever scope it belongs to. Disposing on
		/// another thread therefore leaves the original capture open.
		/// </summary>
		void IDisposable.Dispose()
		{
			Statement.ResetLiteralCaptureScope();
		}
	}


	public class SelectStatement : Statement
	{
		ValueOperandCollection values;
		Operator predicate;
		SortOperatorCollection sortOperators;
		int? count;
		ValueOperandCollection groups;
		
		public SelectStatement(ValueOperandCollection values)
		{
			this.values = values;
		}

		public SelectStatement(ValueOperandCollection values, Operator predicate, SortOperatorCollection sortOperators, int? count, ValueOperandCollection groups)
		{
			this.values = values;
			this.predicate = predicate;
			this.sortOperators = sortOperators;
			this.count = count;
			this.groups = groups;
		}

		public ValueOperandCollection Values
		{
			get { return values; }
		}

		public Operator Predicate
		{
			get { return predicate; }
			set { predicate = value; }
		}

		public SortOperatorCollection SortOperators
		{
			get { return sortOperators; }
			set { sortOperators = value; }
		}

		public int? Count
		{
			get { return count; }
			set { count = value; }
		}

		public ValueOperandCollection Groups
		{
			get { return groups; }
			set { groups = value; }
		}

		public override StatementType StatementType
		{
			get { return StatementType.Select; }
		}

		/// <summary>
		/// Each part goes through EqualityCompare, so null parts are allowed. A missing count and a
		/// count of -1 are treated as the same, so Count null equals Count -1.
		/// </summary>
		public override bool Equals(object obj)
		{
			var statement = obj as SelectStatement;
			return statement != null
				&& EqualityCompare(values, statement.values)
				&& EqualityCompare(this.predicate, statement.predicate)
				&& EqualityCompare(this.sortOperators, statement.sortOperators)
				&& (this.count ?? -1) == (statement.count ?? -1)
				&& EqualityCompare(this.groups, statement.groups);
		}

		/// <summary>
		/// Null parts are left out of the XOR and a missing count adds -1, matching Equals, so
		/// equal statements hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = typeof(SelectStatement).GetHashCode();
			if (!object.ReferenceEquals(this.values, null)) hash = hash ^ values.GetHashCode();
			if (!object.ReferenceEquals(this.predicate, null)) hash = hash ^ this.predicate.GetHashCode();
			if (!object.ReferenceEquals(this.sortOperators, null)) hash = hash ^ this.sortOperators.GetHashCode();
			if (!object.ReferenceEquals(this.groups, null)) hash = hash ^ this.groups.GetHashCode();
			hash = hash ^ (this.count ?? -1);
			return hash;
		}

		/// <summary>
		/// Takes object parameters so the operator overloads of Operand never apply. Two nulls or
		/// the same reference are equal, a single null is not, and otherwise the left side's Equals
		/// decides.
		/// </summary>
		public static bool EqualityCompare(object a, object b)
		{
			if (object.ReferenceEquals(a, b)) return true;
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null)) return false;
			return a.Equals(b);
		}
	}

	public class SortOperator : Operator
	{
		Operand operand;
		SortOrder order;

		public SortOperator(Operand operand, SortOrder order)
		{
			this.operand = operand;
			this.order = order;
		}

		public Operand Operand
		{
			get { return this.operand; }
		}

		public SortOrder Order { get { return order; } }

		public override OperandType OperandType
		{
			get { return OperandType.Sort; }
		}

		/// <summary>
		/// Lets a single sort key stand where a collection is expected.
		/// </summary>
		public static implicit operator SortOperatorCollection(SortOperator op)
		{
			return new SortOperatorCollection { op };
		}

		/// <summary>
		/// Adds to the given collection and returns that same instance. So a | b | c creates one
		/// collection at a | b and appends c to it; the collection passed in is modified, not
		/// copied.
		/// </summary>
		public static SortOperatorCollection operator |(SortOperatorCollection operators, SortOperator right)
		{
			operators.Add(right);
			return operators;
		}

		public static SortOperatorCollection operator |(SortOperator left, SortOperator right)
		{
			return new SortOperatorCollection { left, right };
		}



		public override bool Equals(object obj)
		{
			var op = obj as SortOperator;
			if ((object)op == null) return false;
			return this.order == op.order && this.operand.Equals(op.operand);
		}

		public override int GetHashCode()
		{
			return typeof(SortOperator).GetHashCode() ^ ((byte)this.order << 13) ^ this.operand.GetHashCode();
		}
	}

	public class SortOperatorCollection : List<SortOperator>
	{
		public SortOperatorCollection() { }

		public SortOperatorCollection(IEnumerable<SortOperator> operators)
			: base(operators)
		{
		}

		/// <summary>
		/// Equal only with the same keys in the same order, although the XOR hash below does not
		/// depend on order.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as SortOperatorCollection;
			if (op == null) return false;

			if (base.Count != op.Count) return false;

			for (int i = 0; i < base.Count; i++)
			{
				if (!base[i].Equals(op[i])) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			int hash = typeof(SortOperatorCollection).GetHashCode();
			for (int i = 0; i < base.Count; i++)
			{
				hash = hash ^ base[i].GetHashCode();
			}
			return hash;
		}
	}

	public class UpdateStatement : Statement
	{
		List<BinaryOperator> updates;
		Operand predicate;

		public UpdateStatement(List<BinaryOperator> updates, Operand predicate)
		{
			this.updates = updates;
			this.predicate = predicate;
		}

		public IEnumerable<BinaryOperator> Updates
		{
			get { return this.updates; }
		}

		public Operand Predicate
		{
			get { return this.predicate; }
		}

		public override StatementType StatementType
		{
			get { return StatementType.Update; }
		}

		/// <summary>
		/// Updates are compared one by one in list order, so the same assignments listed in another
		/// order make a different statement.
		/// </summary>
		public override bool Equals(object obj)
		{
			var statement = obj as UpdateStatement;
			if (statement == null) return false;

			if (this.updates.Count != statement.updates.Count) return false;
			for (int i = 0; i < updates.Count; i++) if (!this.updates[i].Equals(statement.updates[i])) return false;

			if (!EqualityCompare(this.predicate, statement.predicate)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			int hash = typeof(UpdateStatement).GetHashCode();
			// A null update list or predicate is skipped in the hash.
			if (!object.ReferenceEquals(this.updates, null)) foreach(var u in updates) hash = hash ^ u.GetHashCode();
			if (!object.ReferenceEquals(this.predicate, null)) hash = hash ^ this.predicate.GetHashCode();
			return hash;
		}

		public static bool EqualityCompare(object a, object b)
		{
			if (object.ReferenceEquals(a, b)) return true;
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null)) return false;
			return a.Equals(b);
		}
	}

	public class InsertStatement : Statement
	{
		List<PropertyOperand> properties;
		List<ValueOperand> values;
		bool returnIdentity;

		public InsertStatement(List<PropertyOperand> properties, List<ValueOperand> values, bool returnIdentity)
		{
			this.properties = properties;
			this.values = values;
			this.returnIdentity = returnIdentity;
		}

		public List<PropertyOperand> Properties
		{
			get { return this.properties; }
		}

		public List<ValueOperand> Values
		{
			get { return this.values; }
		}

		public override StatementType StatementType
		{
			get { return StatementType.Insert; }
		}

		public bool ReturnIdentity
		{
			get { return returnIdentity; }
		}

		/// <summary>
		/// The lists go through Comparer for equality and hashing, since List itself compares by
		/// reference.
		/// </summary>
		public override bool Equals(object obj)
		{
			var statement = obj as InsertStatement;
			return statement != null
				&& Comparer.Compare(this.properties, statement.properties)
				&& Comparer.Compare(this.values, statement.values)
				&& this.returnIdentity == statement.returnIdentity;
		}

		public override int GetHashCode()
		{
			return typeof(InsertStatement).GetHashCode() ^ Comparer.GetHashCode(this.properties) ^ Comparer.GetHashCode(this.values) ^ this.returnIdentity.GetHashCode();
		}
	}

	public class DeleteStatement : Statement
	{
		Operand predicate;

		public DeleteStatement(Operand predicate)
		{
			this.predicate = predicate;
		}

		public Operand Predicate
		{
			get { return this.predicate; }
		}

		public override StatementType StatementType
		{
			get { return StatementType.Delete; }
		}

		public override bool Equals(object obj)
		{
			var statement = obj as DeleteStatement;
			return statement != null && Comparer.Compare(this.predicate, statement.predicate);
		}

		public override int GetHashCode()
		{
			return typeof(DeleteStatement).GetHashCode() ^ Comparer.GetHashCode(this.predicate);
		}
	}

	/// <summary>
	/// Outer joins become Left and all others Inner. Neither this class nor TableOperator overrides
	/// Equals, so two of them are Equal only when they are the same instance.
	/// </summary>
	public class JoinOperator : Operator
	{
		JoinType type;
		TableOperator table;
		Operator filter;

		public JoinOperator(bool isOuter, TableOperator table, Operator filter)
		{
			this.type = isOuter ? JoinType.Left : JoinType.Inner;
			this.table = table;
			this.filter = filter;
		}

		public JoinType Type { get { return this.type; } }

		public TableOperator Table { get { return this.table; } }

		public Operator Filter { get { return this.filter; } }

		public override OperandType OperandType
		{
			get { return OperandType.Join; }
		}
	}

	public class TableOperator : Operator
	{
		string name;
		string alias;
		TableLock lockHint;

		/// <summary>
		/// Leaves the alias null and the lock hint at its enum default.
		/// </summary>
		public TableOperator(string tableName)
		{
			this.name = tableName;
		}

		public TableOperator(string tableName, string alias, TableLock lockHint)
		{
			this.name = tableName;
			this.alias = alias;
			this.lockHint = lockHint;
		}


		public string Name { get { return name; } }

		public string Alias { get { return this.alias; } }

		public TableLock LockHint { get { return lockHint; } }

		public override OperandType OperandType
		{
			get { return OperandType.Table; }
		}
	}
}
