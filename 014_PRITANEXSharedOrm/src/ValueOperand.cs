/*
 * Provides the value side of a query: properties, literals, aggregates, coalesce and a null
 * placeholder, plus the ValueOperandCollection that | builds for select and group lists. Values
 * written into a tree pass through a property's converter on the way in, and ConvertFromEntity
 * gives the reverse path. LiteralOperand carries the parameter logic. A non-constant literal can
 * be named and lose its value. Its Equals treats any two non-constant literals as equal and
 * reports the value of an unnamed one, under the other's name, to the open capture scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRITANEX.Shared.Orm
{
	public abstract class ValueOperand : Operand
	{
		/// <summary>
		/// Each aggregate wraps this operand in a new node and leaves it untouched, so one property
		/// can feed several aggregates.
		/// </summary>
		public ValueFunctionOperand Count()
		{
			return new ValueFunctionOperand(ValueFunctionType.Count, this);
		}

		public ValueFunctionOperand Min()
		{
			return new ValueFunctionOperand(ValueFunctionType.Min, this);
		}

		public ValueFunctionOperand Max()
		{
			return new ValueFunctionOperand(ValueFunctionType.Max, this);
		}

		public ValueFunctionOperand Sum()
		{
			return new ValueFunctionOperand(ValueFunctionType.Sum, this);
		}

		public ValueFunctionOperand Average()
		{
			return new ValueFunctionOperand(ValueFunctionType.Average, this);
		}

		public BinaryValueOperand Coalesce(ValueOperand value)
		{
			return new BinaryValueOperand(BinaryValueOperandType.Coalesce, this, value);
		}

		/// <summary>
		/// When this is a PropertyOperand, the fallback value is converted by its converter, just
		/// as a comparison value is.
		/// </summary>
		public BinaryValueOperand Coalesce(object value)
		{
			return new BinaryValueOperand(BinaryValueOperandType.Coalesce, this, new LiteralOperand(value, this, true));
		}


		/// <summary>
		/// Returns the value unchanged here; PropertyOperand overrides it to run its converter's
		/// ConvertFromEntity.
		/// </summary>
		internal virtual object ConvertFromEntity(object value)
		{
			return value;
		}

		public static implicit operator ValueOperandCollection(ValueOperand operand)
		{
			return new ValueOperandCollection { operand };
		}

		/// <summary>
		/// a | b starts a new collection. A further | c takes the overload below and appends to
		/// that same collection, so a | b | c yields one list of three entries.
		/// </summary>
		public static ValueOperandCollection operator |(ValueOperand left, ValueOperand right)
		{
			return new ValueOperandCollection { left, right };
		}

		/// <summary>
		/// Modifies and returns the collection it is given, whereas the collection-with-collection
		/// | further down copies.
		/// </summary>
		public static ValueOperandCollection operator |(ValueOperandCollection operands, ValueOperand right)
		{
			operands.Add(right);
			return operands;
		}
	}


	public class ValueOperandCollection : List<ValueOperand>
	{
		public ValueOperandCollection()
		{
		}

		public ValueOperandCollection(IEnumerable<ValueOperand> operands)
			: base(operands)
		{
		}

		/// <summary>
		/// The number is a starting capacity, so the collection is still empty afterwards.
		/// </summary>
		public ValueOperandCollection(int length)
			: base(length)
		{
		}

		/// <summary>
		/// Builds a new collection with the left entries first and leaves both inputs unchanged.
		/// </summary>
		public static ValueOperandCollection operator |(ValueOperandCollection left, ValueOperandCollection right)
		{
			var newCollection = new ValueOperandCollection(left);
			newCollection.AddRange(right);
			return newCollection;
		}

		/// <summary>
		/// The XOR over entries ignores their order, whereas Equals compares entries position by
		/// position.
		/// </summary>
		public override int GetHashCode()
		{
			int result = typeof(ValueOperandCollection).GetHashCode();
			for (int i = 0; i < this.Count; i++)
			{
				result = result ^ this[i].GetHashCode();
			}
			return result;
		}

		public override bool Equals(object obj)
		{
			var op = obj as ValueOperandCollection;
			if (op == null) return false;
			if (this.Count != op.Count) return false;
			for (int i = 0; i < this.Count; i++)
			{
				if (!this[i].Equals(op[i])) return false;
			}
			return true;
		}
	}


	public class ValueFunctionOperand : ValueOperand
	{
		ValueFunctionType type;
		ValueOperand op;

		public ValueFunctionOperand(ValueFunctionType type, ValueOperand op)
		{
			this.type = type;
			this.op = op;
		}

		public ValueFunctionType Type { get { return this.type; } }

		public ValueOperand Operand { get { return this.op; } }

		public override OperandType OperandType
		{
			get { return OperandType.ValueFunction; }
		}

		/// <summary>
		/// Count(x) and Sum(x) differ only in the function type, which Equals checks along with the
		/// operand.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as ValueFunctionOperand;
			return (object)op != null && this.type == op.type && this.op.Equals(op.op);
		}

		public override int GetHashCode()
		{
			return typeof(ValueFunctionOperand).GetHashCode() ^ this.type.GetHashCode() ^ op.GetHashCode();
		}
	}

	public class BinaryValueOperand : ValueOperand
	{
		ValueOperand left;
		ValueOperand right;
		BinaryValueOperandType type;

		public BinaryValueOperand(BinaryValueOperandType type, ValueOperand left, ValueOperand right)
		{
			this.left = left;
			this.right = right;
			this.type = type;
		}

		public ValueOperand Left { get { return this.left; } }

		public ValueOperand Right { get { return this.right; } }

		public BinaryValueOperandType Type { get { return this.type; } }

		public override OperandType OperandType
		{
			get { return OperandType.BinaryValue; }
		}

		public override bool Equals(object obj)
		{
			var op = obj as BinaryValueOperand;
			return (object)op != null && this.type == op.type && left.Equals(op.left) && right.Equals(op.right);
		}

		public override int GetHashCode()
		{
			return typeof(BinaryValueOperand).GetHashCode() ^ this.type.GetHashCode() ^ left.GetHashCode() ^ right.GetHashCode();
		}
	}

	public class PropertyOperand : ValueOperand
	{
		int propertyIndex;
		EntityOperands entityOperands;
		ColumnDescription columnDescription;
		IEntityValueConverter valueConverter;

		/// <summary>
		/// When the column names a converter type, one instance of it is created per operand
		/// through its parameterless constructor. A type that does not implement
		/// IEntityValueConverter fails with an invalid cast right here.
		/// </summary>
		public PropertyOperand(int propertyIndex, EntityOperands entityOperands, ColumnDescription columnDescription)
		{
			this.propertyIndex = propertyIndex;
			this.entityOperands = entityOperands;
			this.columnDescription = columnDescription;

			if (columnDescription != null && columnDescription.ValueConverterType != null)
			{
				this.valueConverter = (IEntityValueConverter)Activator.CreateInstance(columnDescription.ValueConverterType);
			}
		}

		public int PropertyIndex { get { return this.propertyIndex; } }

		public EntityOperands EntityOperands { get { return this.entityOperands; } }

		public override OperandType OperandType
		{
			get { return OperandType.Property; }
		}

		public ColumnDescription ColumnDescription
		{
			get { return columnDescription; }
		}

		public IEntityValueConverter ValueConverter
		{
			get { return valueConverter; }
		}


		internal override object ConvertFromEntity(object value)
		{
			if (this.valueConverter != null) return this.valueConverter.ConvertFromEntity(value);
			return base.ConvertFromEntity(value);
		}

		/// <summary>
		/// Identity is the property index plus the EntityOperands it belongs to; the column
		/// description and converter play no part.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as PropertyOperand;
			return !object.ReferenceEquals(op, null) && op.propertyIndex == this.propertyIndex && op.entityOperands == this.entityOperands;
		}

		/// <summary>
		/// Hashes the type of the EntityOperands rather than the instance, so properties with one
		/// index on different instances of one type hash alike and are then told apart by Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return typeof(PropertyOperand).GetHashCode() ^ this.propertyIndex ^ this.entityOperands.GetType().GetHashCode();
		}

		public SortOperator Descending()
		{
			return new SortOperator(this, SortOrder.Descending);
		}

		public SortOperator Ascending()
		{
			return new SortOperator(this, SortOrder.Ascending);
		}

		public override string ToString()
		{
			return string.Format("Property: {0} ({1}), EntityType: {2}", this.columnDescription.Name, this.propertyIndex, this.entityOperands.GetEntityType().Name);
		}

	}

	/// <summary>
	/// A single shared instance is reached through Value, and any NullPropertyOperand equals any
	/// other.
	/// </summary>
	public class NullPropertyOperand : ValueOperand
	{
		NullPropertyOperand() { }

		public static readonly NullPropertyOperand Value = new NullPropertyOperand();

		public override OperandType OperandType
		{
			get { return OperandType.NullProperty; }
		}

		public override int GetHashCode()
		{
			return typeof(NullPropertyOperand).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is NullPropertyOperand;
		}
	}

	public class LiteralOperand : ValueOperand
	{
		object value;
		Type typeHint;
		string name;
		bool isConstant;

		/// <summary>
		/// Constant literals keep their value and count it in equality; SetNameAndClear refuses to
		/// turn them into named parameters.
		/// </summary>
		public static LiteralOperand AsConstant(object value)
		{
			return new LiteralOperand(value, true);
		}

		public LiteralOperand(object value)
			: this(value, false)
		{
		}

		public LiteralOperand(object value, bool isConstant)
		{
			this.value = value;
			this.isConstant = isConstant;
		}

		/// <summary>
		/// With a PropertyOperand hint, the column's original type becomes the type hint. When
		/// convert is true and the column has a converter, the value is stored in converted form.
		/// Any other hint leaves the type hint null and the value as passed.
		/// </summary>
		public LiteralOperand(object value, Operand operandHint, bool convert)
		{
			this.value = value;
			var op = operandHint as PropertyOperand;
			if (!object.ReferenceEquals(op, null))
			{
				this.typeHint = op.ColumnDescription.OriginalType;
				if (convert && op.ValueConverter != null)
				{
					this.value = op.ValueConverter.ConvertToEntity(value);
				}
			}
		}

		public LiteralOperand(object value, Type typeHint)
		{
			this.value = value;
			this.typeHint = typeHint;
		}

		/// <summary>
		/// Turns the literal into a named parameter: the value is dropped, and from then on a
		/// non-empty Name marks it as cleared, so reading Value throws.
		/// </summary>
		internal void SetNameAndClear(string name)
		{
			if (this.isConstant)
			{
				throw new NotSupportedException("Literal is constant and cannot be used as a parameter.");
			}
			this.name = name;
			this.value = null;
		}

		public bool IsConstant
		{
			get { return this.isConstant; }
			set { this.isConstant = value; }
		}

		public object Value
		{
			get
			{
				if (!string.IsNullOrEmpty(this.name))
				{
					throw new ArgumentException("Value has been cleared.");
				}
				return value;
			}
		}

		public Type TypeHint
		{
			get { return typeHint; }
		}

		public string Name
		{
			get { return name; }
		}

		public override OperandType OperandType
		{
			get { return OperandType.Literal; }
		}

		/// <summary>
		/// When both are constant, the values decide: reference first, then Equals, with null equal
		/// only to null. When neither is, the result is true whatever the values, since they stand
		/// for parameters. For example, literals 5 and 7 are Equal, and if the 5 was named p0, the
		/// comparison reports p0 = 7 to the capture scope. Literals whose constancy differs are
		/// never equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as LiteralOperand;
			if (object.ReferenceEquals(op, null)) return false;

			if (this.isConstant != op.isConstant) return false;

			if (this.isConstant && op.isConstant)
			{
				if (object.ReferenceEquals(this.value, op.value)) return true;
				if (object.ReferenceEquals(this.value, null)) return false;
				return this.value.Equals(op.value);
			}
			else
			{
				if (!string.IsNullOrEmpty(this.name) && string.IsNullOrEmpty(op.name))
				{
					ReportValue(this, op);// report the other instead of this as it currently has value. Having value defeats the whole purpose of a LiteralOperand anyways.
				}
				else if (!string.IsNullOrEmpty(op.name) && string.IsNullOrEmpty(this.name))
				{
					ReportValue(op, this);
				}
			}

			return true;
		}

		private static void ReportValue(LiteralOperand source, LiteralOperand value)
		{
			Statement.ReportLiteral(source.name, value.value);
		}

		/// <summary>
		/// Every literal gets the same hash, which is needed because non-constant literals with any
		/// values are Equal.
		/// </summary>
		public override int GetHashCode()
		{
			return typeof(LiteralOperand).GetHashCode();
		}
	}
}
