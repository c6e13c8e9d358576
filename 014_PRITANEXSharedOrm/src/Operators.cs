/*
 * Builds condition trees with C# operator syntax instead of evaluating anything. Comparison,
 * arithmetic and logical operators on Operand return new operator nodes. A plain value on the
 * right is wrapped in a LiteralOperand that uses the left side as its hint, so a property's value
 * converter is applied to it. Operator nodes join with & and | into larger predicates, and the
 * binary, unary and n-ary nodes compare by structure. Because == and != are taken over for
 * building nodes, null tests in this file use object.ReferenceEquals or a cast to object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRITANEX.Shared.Orm
{
	public abstract class Operand
	{
		public abstract OperandType OperandType { get; }
		
		/// <summary>
		/// A null right side turns x == null into an IsNull node instead of an Equals node with a
		/// null operand. Any other operand is kept as it is, unlike the object overload below,
		/// which wraps it in a literal.
		/// </summary>
		public static Operator operator ==(Operand left, Operand right)
		{
			if (object.ReferenceEquals(right, null))
			{
				return new UnaryOperator(UnaryOperatorType.IsNull, left);
			}
			return new BinaryOperator(BinaryOperatorType.Equals, left, right);
		}

		/// <summary>
		/// Chosen for plain values such as prop == 5. The value becomes a LiteralOperand with the
		/// left operand as hint, so when the left is a PropertyOperand with a converter, the value
		/// is converted to its stored form before it enters the tree.
		/// </summary>
		public static Operator operator ==(Operand left, object right)
		{
			if (object.ReferenceEquals(right, null))
			{
				return new UnaryOperator(UnaryOperatorType.IsNull, left);
			}
			return new BinaryOperator(BinaryOperatorType.Equals, left, new LiteralOperand(right, left, true));
		}

		/// <summary>
		/// Mirrors ==: a null right side yields IsNotNull.
		/// </summary>
		public static Operator operator !=(Operand left, Operand right)
		{
			if (object.ReferenceEquals(right, null))
			{
				return new UnaryOperator(UnaryOperatorType.IsNotNull, left);
			}
			return new BinaryOperator(BinaryOperatorType.NotEquals, left, right);
		}


		public static Operator operator !=(Operand left, object right)
		{
			if (object.ReferenceEquals(right, null))
			{
				return new UnaryOperator(UnaryOperatorType.IsNotNull, left);
			}
			return new BinaryOperator(BinaryOperatorType.NotEquals, left, new LiteralOperand(right, left, true));
		}

		/// <summary>
		/// The ordering and arithmetic operators have no null case; each builds a BinaryOperator,
		/// and the object overloads wrap the value the same way == does.
		/// </summary>
		public static BinaryOperator operator <(Operand left, Operand right)
		{
			return new BinaryOperator(BinaryOperatorType.LessThan, left, right);
		}

		public static BinaryOperator operator <(Operand left, object right)
		{
			return new BinaryOperator(BinaryOperatorType.LessThan, left, new LiteralOperand(right, left, true));
		}

		public static BinaryOperator operator <=(Operand left, Operand right)
		{
			return new BinaryOperator(BinaryOperatorType.LessThanOrEquals, left, right);
		}

		public static BinaryOperator operator <=(Operand left, object right)
		{
			return new BinaryOperator(BinaryOperatorType.LessThanOrEquals, left, new LiteralOperand(right, left, true));
		}

		public static BinaryOperator operator >(Operand left, Operand right)
		{
			return new BinaryOperator(BinaryOperatorType.GreaterThan, left, right);
		}

		public static BinaryOperator operator >(Operand left, object right)
		{
			return new BinaryOperator(BinaryOperatorType.GreaterThan, left, new LiteralOperand(right, left, true));
		}

		public static BinaryOperator operator >=(Operand left, Operand right)
		{
			return new BinaryOperator(BinaryOperatorType.GreatherThanOrEquals, left, right);
		}

		public static BinaryOperator operator >=(Operand left, object right)
		{
			return new BinaryOperator(BinaryOperatorType.GreatherThanOrEquals, left, new LiteralOperand(right, left, true));
		}

		public static BinaryOperator operator +(Operand left, Operand right)
		{
			return new BinaryOperator(BinaryOperatorType.Add, left, right);
		}

		public static BinaryOperator operator +(Operand left, object right)
		{
			return new BinaryOperator(BinaryOperatorType.Add, left, new LiteralOperand(right, left, true));
		}

		public static BinaryOperator operator -(Operand left, Operand right)
		{
			return new BinaryOperator(BinaryOperatorType.Subtract, left, right);
		}

		public static BinaryOperator operator -(Operand left, object right)
		{
			return new BinaryOperator(BinaryOperatorType.Subtract, left, new LiteralOperand(right, left, true));
		}

		/// <summary>
		/// Gives a Not node around any operand, not only around conditions.
		/// </summary>
		public static UnaryOperator operator !(Operand op)
		{
			return new UnaryOperator(UnaryOperatorType.Not, op);
		}

		/// <summary>
		/// Like and Assign wrap the argument as a converted literal with this operand as hint, so a
		/// pattern or a new value gets the same conversion as a comparison value.
		/// </summary>
		public BinaryOperator Like(string str)
		{
			return new BinaryOperator(BinaryOperatorType.Like, this, new LiteralOperand(str, this, true));
		}

		public BinaryOperator Assign(object value)
		{
			return new BinaryOperator(BinaryOperatorType.Assign, this, new LiteralOperand(value, this, true));
		}

		public UnaryOperator IsNull()
		{
			return new UnaryOperator(UnaryOperatorType.IsNull, this);
		}

		public UnaryOperator IsNotNull()
		{
			return new UnaryOperator(UnaryOperatorType.IsNotNull, this);
		}

		/// <summary>
		/// Every In and NotIn overload hands over to NaryOperator, which rejects a null or empty
		/// list; the object forms wrap each value as a literal.
		/// </summary>
		public NaryOperator In(params Operand[] operands)
		{
			return new NaryOperator(NaryOperatorType.In, this, operands);
		}

		public NaryOperator In(params object[] values)
		{
			return new NaryOperator(NaryOperatorType.In, this, values);
		}

		public NaryOperator In(IEnumerable values)
		{
			return new NaryOperator(NaryOperatorType.In, this, values);
		}

		public NaryOperator NotIn(params Operand[] operands)
		{
			return new NaryOperator(NaryOperatorType.NotIn, this, operands);
		}

		public NaryOperator NotIn(params object[] values)
		{
			return new NaryOperator(NaryOperatorType.NotIn, this, values);
		}

		/// <summary>
		/// Operand keeps object's reference equality; the node classes below replace Equals and
		/// GetHashCode with structural versions.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}
	}

	public abstract class Operator : Operand
	{
		/// <summary>
		/// A null side is skipped rather than wrapped, so a predicate can be grown from null: with
		/// p = null, p | a returns a itself, and p | a | b then gives Or(a, b).
		/// </summary>
		public static Operator operator |(Operator left, Operator right)
		{
			if (object.ReferenceEquals(right, null)) return left;
			if (object.ReferenceEquals(left, null)) return right;
			return new BinaryOperator(BinaryOperatorType.Or, left, right);
		}


		/// <summary>
		/// Same null rule as |, for And: null &amp; a is a, which lets optional filters be added
		/// one at a time without a seed condition.
		/// </summary>
		public static Operator operator &(Operator left, Operator right)
		{
			if (object.ReferenceEquals(right, null)) return left;
			if (object.ReferenceEquals(left, null)) return right;
			return new BinaryOperator(BinaryOperatorType.And, left, right);
		}

		/// <summary>
		/// Neither true nor false, so a &amp;&amp; b and a || b build the same condition as a &amp; b and a | b.
		/// </summary>
		public static bool operator true(Operator op)
		{
			return false;
		}

		public static bool operator false(Operator op)
		{
			return false;
		}
	}


	public class BinaryOperator : Operator
	{
		private BinaryOperatorType type;
		private Operand left;
		private Operand right;

		public BinaryOperator(BinaryOperatorType type, Operand left, Operand right)
		{
			this.type = type;
			this.left = left;
			this.right = right;
		}

		public BinaryOperatorType Type
		{
			get { return this.type; }
		}

		public Operand Left
		{
			get { return this.left; }
		}

		public Operand Right
		{
			get { return this.right; }
		}


		public override OperandType OperandType
		{
			get { return OperandType.Binary; }
		}

		/// <summary>
		/// Equal when the operator type matches and the operands on each side are Equal, in order.
		/// The cast to object keeps the null test a reference check, because the overloaded !=
		/// returns an Operator node rather than a bool.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as BinaryOperator;
			return (object)op != null
				&& this.type == op.type
				&& left.Equals(op.left)
				&& right.Equals(op.right);
		}


		/// <summary>
		/// XOR ignores which side an operand is on, so a == b and b == a share a hash even though
		/// Equals tells them apart; equal trees still hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return typeof(BinaryOperator).GetHashCode() ^ type.GetHashCode() ^ left.GetHashCode() ^ right.GetHashCode();
		}
	}

	public class UnaryOperator : Operator
	{
		private UnaryOperatorType type;
		private Operand op;

		public UnaryOperator() { } 

		public UnaryOperator(UnaryOperatorType type, Operand op)
		{
			this.type = type;
			this.op = op;
		}

		public Operand Operand
		{
			get { return op; }
		}

		public UnaryOperatorType OperatorType
		{
			get { return type; }
		}

		public override OperandType OperandType
		{
			get { return OperandType.Unary; }
		}

		/// <summary>
		/// IsNull(x) and IsNotNull(x) differ only in the type field, which Equals checks along with
		/// the operand.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as UnaryOperator;
			return (object)op != null
				&& this.type == op.type
				&& this.op.Equals(op.op);
		}


		public override int GetHashCode()
		{
			return typeof(UnaryOperator).GetHashCode() ^ type.GetHashCode() ^ this.op.GetHashCode();
		}
	}

	public class NaryOperator : Operator
	{
		/// <summary>
		/// Value lists longer than this become constant literals, which keep their value, count it
		/// in equality and cannot be named as parameters. With 11 values every literal is constant;
		/// with 10, none is.
		/// </summary>
		const int MaxNumOperands = 10;
		
		NaryOperatorType type;
		Operand left;
		Operand[] operands;

		/// <summary>
		/// The caller's array is stored as it is, without copying or constant marking, so later
		/// changes to that array show up here.
		/// </summary>
		public NaryOperator(NaryOperatorType type, Operand left, Operand[] operands)
		{
			if (operands == null || operands.Length == 0)
			{
				throw new ArgumentException(string.Format("At least one operand is required for {0}.", type));
			}
			this.type = type;
			this.left = left;
			this.operands = operands;
		}

		public NaryOperator(NaryOperatorType type, Operand left, object[] values)
		{
			if (values == null || values.Length == 0)
			{
				throw new ArgumentException(string.Format("At least one value is required for {0}.", type));
			}

			// The flag is computed once and set on each literal, so all values of one list share
			// it.
			var constant = values.Length > MaxNumOperands;

			this.type = type;
			this.left = left;
			this.operands = new Operand[values.Length];
			for (int i = 0; i < operands.Length; i++)
			{
				this.operands[i] = new LiteralOperand(values[i], left, true);
				((LiteralOperand)this.operands[i]).IsConstant = constant;
			}
		}

		/// <summary>
		/// A null sequence fails at once with ArgumentException. Any other sequence is enumerated
		/// fully, once, and an empty one fails only after that pass.
		/// </summary>
		public NaryOperator(NaryOperatorType type, Operand left, IEnumerable values)
		{
			if (values == null)
			{
				throw new ArgumentException(string.Format("At least one value is required for {0}.", type));
			}

			this.type = type;
			this.left = left;
			var list = new List<Operand>();
			foreach (var item in values)
			{
				list.Add(new LiteralOperand(item, left, true));
			}
			if (list.Count == 0)
			{
				throw new ArgumentException(string.Format("At least one value is required for {0}.", type));
			}

			if (list.Count > MaxNumOperands)
			{
				for (int i = 0; i < list.Count; i++)
				{
					((LiteralOperand)list[i]).IsConstant = true;
				}
			}
			this.operands = list.ToArray();
		}


		public NaryOperatorType Type { get { return type; } }

		public Operand[] Operands { get { return operands; } }

		public Operand Left { get { return left; } }

		public override OperandType OperandType
		{
			get { return OperandType.Nary; }
		}

		/// <summary>
		/// Order matters: In(1, 2) and In(2, 1) are not Equal, while the XOR hash below gives them
		/// the same value.
		/// </summary>
		public override bool Equals(object obj)
		{
			var op = obj as NaryOperator;
			if ((object)op == null || type != op.type || !left.Equals(op.left) || operands.Length != op.operands.Length) return false;
			
			for (int i = 0; i < operands.Length; i++) if (!operands[i].Equals(op.operands[i])) return false;

			return true;
		}

		public override int GetHashCode()
		{
			var hash = typeof(NaryOperator).GetHashCode() ^ type.GetHashCode() ^ left.GetHashCode();
			for (int i = 0; i < operands.Length; i++)
			{
				hash ^= operands[i].GetHashCode();
			}
			return hash;
		}
	}
}
