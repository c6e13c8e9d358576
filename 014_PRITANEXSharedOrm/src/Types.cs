using System;
using System.Collections;
using System.Collections.Generic;

namespace PRITANEX.Shared.Orm
{
	public enum OperandType { Binary, Unary, Nary, Literal, Property, NullProperty, ValueFunction, BinaryValue, Sort, Join, Table }

	public enum StatementType { Select, Insert, Update, Delete }

	public enum BinaryOperatorType { And, Or, Equals, Equal = Equals, NotEquals, LessThan, LessThanOrEquals, GreaterThan, GreatherThanOrEquals, Assign, Like, Add, Subtract }

	public enum UnaryOperatorType { Not, IsNull, IsNotNull }

	public enum NaryOperatorType { In, NotIn }

	public enum BinaryValueOperandType { Coalesce }

	public enum ValueFunctionType { Count, Min, Max, Sum, Average }

	public enum SortOrder { Ascending, Descending }

	public enum JoinType { Inner, LeftOuter, Left = LeftOuter }

	/// <summary>
	/// SQL Server table hints as flags (also known as TableLockHint); the short names are the ones
	/// callers use, the long ones name the hint each writes.
	/// </summary>
	[Flags]
	public enum TableLock
	{
		NoLock = 0, None = NoLock,
		UpdateExclusive = 1, Update = UpdateExclusive, UpdLock = UpdateExclusive, UpdateLock = UpdateExclusive,
		RepeatableRead = 2,
		ReadExclusive = 4, Exclusive = ReadExclusive, ExclusiveLock = ReadExclusive,
		DoNotBlock = 8, TryRead = DoNotBlock,
		RowGranularity = 16, RowLock = RowGranularity,
		DoNotBlockAndIgnoreLocked = 32, ReadPast = DoNotBlockAndIgnoreLocked,
		TableSharedLock = 64,
		ReadDoNotOverwrite = 128,
		Entity = Update | RowLock, ResourceRegistration = Update | RowLock,
	}

	public delegate Operator Predicate<O>(O operands);
	public delegate Operator JoinFilter<O>(O operands);
	public delegate SortOperatorCollection Sort<O>(O operands);
	public delegate ValueOperandCollection EntityValues<O>(O operands);
	public delegate ValueOperand EntityValue<O>(O operands);
	public delegate ValueOperandCollection Exclude<O>(O operands);
	public delegate EntityOperandsCollection Include<O>(O operands);
	public delegate BinaryOperator Setter<O>(O operands);
	public delegate T TypeFactory<T>(object[] values);

	/// <summary>
	/// Converts a column value between its stored form (ConvertToEntity) and its property form
	/// (ConvertFromEntity).
	/// </summary>
	public interface IEntityValueConverter
	{
		object ConvertToEntity(object value);
		object ConvertFromEntity(object value);
	}

	public interface IRelatedCollection
	{
		void Add(DataEntity entity);
		void Remove(DataEntity entity);
		void AddRange(IEnumerable items);
		void SetContext(PropertyKey property, DataEntity owner);
	}

	public interface IRelatedCollection<T> : IRelatedCollection, IEnumerable<T>
	{
		T New();
		T New(bool add);
		void Add(T item);
		void Delete(T item);
		void Remove(T item);
	}

	/// <summary>
	/// Structural equality for statement parts: lists compare item by item, other values through
	/// Equals; null equals only null.
	/// </summary>
	internal static class Comparer
	{
		public static bool Compare(object a, object b)
		{
			if (object.ReferenceEquals(a, b)) return true;
			if (a == null || b == null) return false;
			IList x = a as IList, y = b as IList;
			if (x == null || y == null) return a.Equals(b);
			if (x.Count != y.Count) return false;
			for (int i = 0; i < x.Count; i++) if (!Compare(x[i], y[i])) return false;
			return true;
		}

		public static int GetHashCode(object value)
		{
			IList list = value as IList;
			if (list == null) return value == null ? 0 : value.GetHashCode();
			int hash = list.Count;
			foreach (object item in list) hash ^= GetHashCode(item);
			return hash;
		}
	}
}

namespace PRITANEX.Shared.Orm
{
	/// <summary>
	/// Names a condition over the operands of O where the compiler cannot infer the delegate type.
	/// </summary>
	public static class Operand<O>
	{
		public static Predicate<O> Predicate(Predicate<O> predicate)
		{
			return predicate;
		}
	}
}
