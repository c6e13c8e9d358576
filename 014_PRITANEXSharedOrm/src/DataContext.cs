/*
 * Runs typed queries through a provider-specific Database and turns the result rows into caller
 * objects. The constructor passes the connection string and an optional metadata stream to the
 * Database. Typed tables are registered per entity type and fetched back with GetTable. The Load
 * overloads all end in one method that builds a SelectStatement, converts each column through its
 * ValueOperand and hands the row to a TypeFactory, while LoadTuple slices one wide row into
 * several entities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRITANEX.Logger;

namespace PRITANEX.Shared.Orm
{
	public class DataContext
	{
		/// <summary>
		/// The provider that runs every query in this class.
		/// </summary>
		private Database database;
		/// <summary>
		/// Keyed by entity type, so there is one table per entity type; each value is a
		/// DataTable&lt;T, O&gt; stored as object and cast back in GetTable.
		/// </summary>
		private Dictionary<Type, object> dataTables;

		protected DataContext(Database database, string connectionString)
		{
			this.database = database;
			this.database.ConnectionString = connectionString;
			// GetMetadataStream is virtual and called from this base constructor, so an override
			// runs before the derived constructor body and must not rely on fields that body sets;
			// the default returns null.
			this.database.SetMetadata(GetMetadataStream());

			dataTables = new Dictionary<Type, object>();
		}

		protected DataTable<T, O> CreateTable<T, O>(O operands)
			where T : DataEntity, new()
			where O : EntityOperands
		{
			DataTable<T, O> table = new DataTable<T, O>(this, operands);
			// Add throws ArgumentException if a table for T is already registered.
			dataTables.Add(typeof(T), table);
			return table;
		}

		public DataTable<T, O> GetTable<T, O>()
			where T : DataEntity, new()
			where O : EntityOperands
		{
			// Throws KeyNotFoundException when no table was created for T, and
			// InvalidCastException when O differs from the type given to CreateTable.
			return (DataTable<T, O>)dataTables[typeof(T)];
		}

		public Database Database
		{
			get
			{
				return database;
			}
		}

		protected virtual Stream GetMetadataStream()
		{
			return null;
		}

		private static PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("orm");

		#region Load
		public IEnumerable<T> Load<T>(
			ValueOperandCollection values,
			TypeFactory<T> typeFactory)
		{
			return Load<T>(
				values,
				null,
				null,
				null,
				null,
				typeFactory,
				null);
		}

		public IEnumerable<T> Load<T>(
			ValueOperandCollection values,
			Operator predicate,
			TypeFactory<T> typeFactory)
		{
			return Load<T>(
				values,
				predicate,
				null,
				null,
				null,
				typeFactory,
				null);
		}

		public IEnumerable<T> Load<T>(
			ValueOperandCollection values,
			Operator predicate = null,
			SortOperatorCollection sortOperators = null,
			int? count = null,
			ValueOperandCollection group = null,
			TypeFactory<T> factory = null,
			string commandText = null)
		{
			SelectStatement select = new SelectStatement(
				values,
				predicate,
				sortOperators,
				count,
				group);

			// Preparation runs as soon as Load is called, but ExecuteLoad is an iterator, so rows
			// are fetched only when the result is enumerated, and again on each enumeration.
			database.BatchPrepareRows(select, commandText);

			return ExecuteLoad(select, factory, commandText);
		}

		private IEnumerable<T> ExecuteLoad<T>(
			SelectStatement select,
			TypeFactory<T> typeFactory,
			string commandText = null)
		{
			foreach (object[] row in database.ExecuteRows(select, commandText))
			{
				for (int i = 0; i < row.Length; i++)
				{
					// Each raw column is converted back through the ValueOperand at the same
					// position, so the row width must match select.Values; the converted values
					// overwrite the row array before the factory sees it.
					row[i] = select.Values[i].ConvertFromEntity(row[i]);
				}

				yield return typeFactory(row);
			}
		}

		public T LoadSingleOrDefault<T>(
			ValueOperandCollection values,
			TypeFactory<T> typeFactory)
		{
			return LoadSingleOrDefault(
				values,
				null,
				null,
				typeFactory);
		}

		public T LoadSingleOrDefault<T>(
			ValueOperandCollection values,
			Operator predicate,
			TypeFactory<T> typeFactory)
		{
			return LoadSingleOrDefault(
				values,
				predicate,
				null,
				typeFactory);
		}

		public T LoadSingleOrDefault<T>(
			ValueOperandCollection values,
			Operator predicate,
			SortOperatorCollection sortOperators,
			TypeFactory<T> typeFactory)
		{
			SelectStatement select = new SelectStatement(
				values,
				predicate,
				sortOperators,
				1,
				null);

			// The count of 1 limits the query; the first row is converted and returned, and
			// returning from inside the loop disposes the row enumerator. With no rows the result
			// is default(T), which is null for reference types.
			foreach (object[] row in database.ExecuteRows(select, null))
			{
				for (int i = 0; i < row.Length; i++)
				{
					row[i] = values[i].ConvertFromEntity(row[i]);
				}

				return typeFactory(row);
			}

			return default(T);
		}

		public R Load<R>(
			ValueOperand value,
			Operator predicate)
		{
			SelectStatement select = new SelectStatement(
				(ValueOperandCollection)value,
				predicate,
				null,
				null,
				null);

			object scalar = database.ExecuteScalar(select);

			// The single operand is selected alone, and the scalar is converted by that same
			// operand and then cast to R, which throws InvalidCastException if the converted value
			// is not an R.
			return (R)value.ConvertFromEntity(scalar);
		}
		#endregion

		#region Load tuple
		public IEnumerable<Tuple<T1, T2>> LoadTuple<T1, T2>(
			EntityOperands reference,
			Operator predicate)
			where T1 : DataEntity, new()
			where T2 : DataEntity, new()
		{
			return LoadTuple<T1, T2>(
				reference,
				predicate,
				null,
				null,
				null);
		}

		public IEnumerable<Tuple<T1, T2>> LoadTuple<T1, T2>(
			EntityOperands reference,
			Operator predicate,
			SortOperatorCollection sort,
			int? count,
			ValueOperandCollection groups)
			where T1 : DataEntity, new()
			where T2 : DataEntity, new()
		{
			ValueOperandCollection v1 = EntityOperands.Star<T1>();
			ValueOperandCollection v2 = reference.GetValueOperands();

			SelectStatement select = new SelectStatement(
				v1 | v2,
				predicate,
				sort,
				count,
				groups);

			foreach (object[] values in database.ExecuteRows(select, null))
			{
				// The row holds T1's columns first, then the reference's: with 5 columns for T1
				// and 3 for the reference, T1 gets positions 0 to 4 and T2 gets 5 to 7. These
				// values reach the entities without ConvertFromEntity.
				yield return new Tuple<T1, T2>(
					CreateDataEntity<T1>(values, 0, v1.Count),
					CreateDataEntity<T2>(values, v1.Count, v2.Count));
			}
		}

		public IEnumerable<Tuple<T1, T2, T3>> LoadTuple<T1, T2, T3>(
			EntityOperands t2Reference,
			EntityOperands t3Reference,
			Operator predicate)
			where T1 : DataEntity, new()
			where T2 : DataEntity, new()
			where T3 : DataEntity, new()
		{
			return LoadTuple<T1, T2, T3>(
				t2Reference,
				t3Reference,
				predicate,
				null,
				null,
				null);
		}

		public IEnumerable<Tuple<T1, T2, T3>> LoadTuple<T1, T2, T3>(
			EntityOperands t2Reference,
			EntityOperands t3Reference,
			Operator predicate,
			SortOperatorCollection sort,
			int? count,
			ValueOperandCollection groups)
			where T1 : DataEntity, new()
			where T2 : DataEntity, new()
			where T3 : DataEntity, new()
		{
			ValueOperandCollection v1 = EntityOperands.Star<T1>();
			ValueOperandCollection v2 = t2Reference.GetValueOperands();
			ValueOperandCollection v3 = t3Reference.GetValueOperands();

			SelectStatement select = new SelectStatement(
				v1 | v2 | v3,
				predicate,
				sort,
				count,
				groups);

			foreach (object[] values in database.ExecuteRows(select, null))
			{
				// Same layout with a third slice: with counts 5, 3 and 2, T3 starts at 8 and takes
				// positions 8 and 9.
				yield return new Tuple<T1, T2, T3>(
					CreateDataEntity<T1>(values, 0, v1.Count),
					CreateDataEntity<T2>(values, v1.Count, v2.Count),
					CreateDataEntity<T3>(values, v1.Count + v2.Count, v3.Count));
			}
		}
		#endregion

		/// <summary>
		/// Copies the slice into a new array so each entity holds its own data apart from the
		/// shared row, then binds the entity to this context; Array.Copy throws ArgumentException
		/// when index plus length runs past the row.
		/// </summary>
		public T CreateDataEntity<T>(object[] values, int index, int length)
			where T : DataEntity, new()
		{
			T value = new T();

			object[] data = new object[length];
			Array.Copy(values, index, data, 0, data.Length);

			value.SetData(data);
			value.SetContext(this);

			return value;
		}
	}
}
