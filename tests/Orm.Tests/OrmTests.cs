/*
 * Tests the SQL that MsSqlDatabase renders, with no server involved. Statements come either from
 * entity sets or from Select/Update/DeleteStatement built directly, and they pass through the Sql
 * helper. That helper uses reflection to reach the non-public QueryState and the batch scope, and
 * returns the command text together with the parameter values collected. Prepared opens a batch on
 * a new ShopContext, runs the given loads and reads the batch before the scope is closed. Error
 * and Translate build a SqlException through the client library's non-public factories and feed it
 * to the private translation. Reflection wraps whatever the invoked code throws, so tests that
 * fail inside rendering expect TargetInvocationException and check its InnerException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Orm.Tests
{
	/// <summary>
	/// Reads what MsSqlDatabase would send, without a server: its private QueryState renders a
	/// statement, and an open batch holds the text of every statement prepared in it.
	/// </summary>
	static class Sql
	{
		/// <summary>
		/// Covers both static and instance non-public members, so one set of flags finds the static
		/// batchScope field as well as the scope's own instance members.
		/// </summary>
		const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		static readonly Type QueryState = typeof(MsSqlDatabase).GetNestedType("QueryState", BindingFlags.NonPublic);

		public static string Text(Statement statement, List<SqlParameter> parameters)
		{
			// Create takes the statement, the list that rendering adds parameters to, and a third
			// string passed as null. The state it returns has the nested type, so its text is read
			// through reflection too.
			var state = QueryState.GetMethod("Create", new[] { typeof(Statement), typeof(List<SqlParameter>), typeof(string) })
				.Invoke(null, new object[] { statement, parameters, null });
			return (string)QueryState.GetProperty("CommmandText").GetValue(state);
		}

		public static string Text(Statement statement)
		{
			// Values are still added to this list and then dropped, for callers that only compare
			// text.
			return Text(statement, new List<SqlParameter>());
		}

		public static string Batch(out object[] values)
		{
			// The scope lives in a static field, so it can only be read between BeginBatch and
			// disposing what BeginBatch returned.
			var scope = typeof(MsSqlDatabase).GetField("batchScope", Hidden).GetValue(null);
			// Values come in the order they were added, which is the @p numbering order; for
			// example { "A", 3 } for @p0 and @p1 in the batch test.
			values = ((List<SqlParameter>)scope.GetType().GetField("parameters", Hidden).GetValue(scope)).Select(p => p.Value).ToArray();
			return (string)scope.GetType().GetMethod("GetCommandText", Hidden).Invoke(scope, null);
		}

		public static string Prepared(Action<ShopContext> load, out object[] values)
		{
			var context = new ShopContext(new MsSqlDatabase());
			// Batch is read inside the using block, so the scope's text and parameters are taken
			// while it is still open.
			using (context.Database.BeginBatch())
			{
				load(context);
				return Batch(out values);
			}
		}

		public static SqlException Error(int number, string message)
		{
			// SqlError has no public constructor. The arguments follow the library's non-public
			// signature: number, state, class, server, message, procedure, line and inner
			// exception.
			var error = typeof(SqlError).GetConstructor(Hidden, null, new[] { typeof(int), typeof(byte), typeof(byte), typeof(string), typeof(string), typeof(string), typeof(int), typeof(Exception) }, null)
				.Invoke(new object[] { number, (byte)1, (byte)16, "localhost", message, "", 1, null });
			// Passing true lets Activator use SqlErrorCollection's non-public constructor.
			var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
			typeof(SqlErrorCollection).GetMethod("Add", Hidden).Invoke(errors, new[] { error });
			// The library's internal factory wraps the collection, so the exception's Number comes
			// from the single error added above.
			return (SqlException)typeof(SqlException).GetMethod("CreateException", Hidden, null, new[] { typeof(SqlErrorCollection), typeof(string) }, null)
				.Invoke(null, new object[] { errors, "11.0" });
		}

		public static DataContextException Translate(int number, string message)
		{
			// TranslateException returns null for numbers it does not map; the 208 case relies on
			// that.
			return (DataContextException)typeof(MsSqlDatabase).GetMethod("TranslateException", Hidden).Invoke(null, new object[] { Error(number, message) });
		}
	}

	public class OrmTests
	{
		/// <summary>
		/// Select list of TSOrder under alias t0, in the order the entity's columns render. The
		/// include test reuses it for alias t1 by replacing the alias.
		/// </summary>
		const string OrderColumns = "[t0].[pk_orderId],[t0].[rowVersion],[t0].[fk_customerId],[t0].[amount]";
		/// <summary>
		/// Every statement in a batch ends with ";" followed by the platform newline.
		/// </summary>
		static readonly string NL = Environment.NewLine;

		// Jobs

		[Fact]
		public void Select_filters_joins_relation_orders_pages_and_hints()
		{
			object[] values;
			// Filtering on Customer.Name adds an inner join to TSCustomer as t1, and & joins the
			// two sides with "and", each in parentheses. The count 5 becomes top 5,
			// TableLock.Update puts with(updlock) after the t0 alias only, and Descending gives
			// "desc".
			var text = Sql.Prepared(c => c.Order.Load(o => o.Customer.Name == "Acme" & o.Amount > 10, TableLock.Update, s => s.Amount.Descending(), 5, null, null), out values);
			Assert.Equal("select top 5 " + OrderColumns + " from [TSOrder] [t0] with(updlock) join [TSCustomer] [t1] on [t0].[fk_customerId] = [t1].[pk_customerId]"
				+ " where ([t1].[name] = @p0) and ([t0].[amount] > @p1) order by [t0].[amount] desc;" + NL, text);
			// Parameter values follow @p numbering, so the name comes before the amount.
			Assert.Equal(new object[] { "Acme", 10 }, values);
		}

		[Fact]
		public void Insert_update_and_delete_take_parameters()
		{
			// New() gives an entity attached to the context but not yet stored, so its rowVersion
			// is still 0 among the insert values.
			var order = new ShopContext(new MsSqlDatabase()).Order.New();
			order.CustomerId = 4;
			order.Amount = 12;
			var p = new List<SqlParameter>();
			// The primary key column is left out of the insert list; only rowVersion and the two
			// data columns get parameters.
			Assert.Equal("insert into [TSOrder]([rowVersion],[fk_customerId],[amount]) values(@p0,@p1,@p2);", Sql.Text(order.GetStatementForBulkInsert(), p));
			Assert.Equal(new object[] { 0, 4, 12 }, p.Select(x => x.Value));

			var o = Order.Op;
			p = new List<SqlParameter>();
			// The where clause is numbered before the set list: @p0 is id 7, @p1 is rowVersion 2,
			// then @p2 is the new amount 20, giving { 7, 2, 20 }. If the stored rowVersion has
			// changed, no row matches, and the trailing select returns that row count of 0.
			Assert.Equal("update [TSOrder] set [amount] = @p2 where ([pk_orderId] = @p0) and ([rowVersion] = @p1) select convert(int, @@rowcount);",
				Sql.Text(new UpdateStatement(new List<BinaryOperator> { o.Amount.Assign(20) }, o.Id == 7 & o.RowVersion == 2), p));
			Assert.Equal(new object[] { 7, 2, 20 }, p.Select(x => x.Value));

			p = new List<SqlParameter>();
			// A single condition renders without the parentheses that each side of an & gets.
			Assert.Equal("delete from [TSOrder] where [pk_orderId] = @p0 select convert(int, @@rowcount);", Sql.Text(new DeleteStatement(o.Id == 7), p));
			Assert.Equal(7, p[0].Value);
		}

		[Fact]
		public void Batch_sends_statements_as_one_command_with_continued_parameters()
		{
			object[] values;
			// Numbering continues across the batch, so the second statement's value is @p1, not
			// @p0.
			var text = Sql.Prepared(c => { c.Customer.Load(x => x.Name == "A"); c.Order.Load(x => x.Amount > 3); }, out values);
			Assert.Equal("select [t0].[pk_customerId],[t0].[rowVersion],[t0].[name],[t0].[status] from [TSCustomer] [t0] where [t0].[name] = @p0;" + NL
				+ "select " + OrderColumns + " from [TSOrder] [t0] where [t0].[amount] > @p1;" + NL, text);
			Assert.Equal(new object[] { "A", 3 }, values);
		}

		[Fact]
		public void Cache_reuses_text_of_same_shaped_statement_with_new_values()
		{
			// The first call's parameters go to a list that is thrown away; only its text matters
			// here.
			var first = Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name == "first", null, 3, null));
			var p = new List<SqlParameter>();
			var second = Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name == "second", null, 3, null), p);
			// Assert.Same checks that it is the same string instance, so a statement of the same
			// shape got its text from the cache. The new value still reaches the parameter list.
			Assert.Same(first, second);
			Assert.Equal("second", p.Single().Value);
		}

		[Fact]
		public void Sql_errors_become_unique_and_foreign_key_violations()
		{
			// Error 2627 becomes UniqueValueViolationException. The constraint is taken from the
			// quoted name after "constraint" and the table from the quoted name after "object".
			var unique = Assert.IsType<UniqueValueViolationException>(Sql.Translate(2627,
				"Violation of UNIQUE KEY constraint 'UQ_TSCustomer_name'. Cannot insert duplicate key in object 'dbo.TSCustomer'. The duplicate key value is (Acme)."));
			Assert.Equal("dbo.TSCustomer", unique.Table);
			Assert.Equal("UQ_TSCustomer_name", unique.Constraint);

			// Error 547 on an INSERT becomes ForeignKeyViolationException, with table and column
			// taken from the quoted names in the message.
			var foreign = Assert.IsType<ForeignKeyViolationException>(Sql.Translate(547,
				"The INSERT statement conflicted with the FOREIGN KEY constraint \"FK_TSOrder_TSCustomer\". The conflict occurred in database \"Shop\", table \"dbo.TSCustomer\", column 'pk_customerId'."));
			Assert.Equal("dbo.TSCustomer", foreign.Table);
			Assert.Equal("pk_customerId", foreign.Column);
			Assert.StartsWith("Value does not match a foreign key.", foreign.Message);
		}

		// Rules and error paths

		[Fact]
		public void Sql_error_numbers_map_to_their_exceptions()
		{
			// The same number 547 with a DELETE/REFERENCE message gives the delete wording
			// instead, so the message text decides which case applies.
			var blocked = Sql.Translate(547, "The DELETE statement conflicted with the REFERENCE constraint \"FK_TSOrder_TSCustomer\". The conflict occurred in database \"Shop\", table \"dbo.TSOrder\", column 'fk_customerId'.");
			Assert.StartsWith("Delete violates a foreign key. Table: dbo.TSOrder, Column: fk_customerId", blocked.Message);
			// Error 515 gives EntityValueException; the table keeps the whole quoted name,
			// including its database and schema parts.
			var value = Assert.IsType<EntityValueException>(Sql.Translate(515, "Cannot insert the value NULL into column 'amount', table 'Shop.dbo.TSOrder'; column does not allow nulls. INSERT fails."));
			Assert.Equal("Shop.dbo.TSOrder", value.Table);
			Assert.Equal("amount", value.Column);
			Assert.IsType<DeadlockException>(Sql.Translate(1205, "Transaction was deadlocked"));
			// A number with no mapping gives null rather than an exception.
			Assert.Null(Sql.Translate(208, "Invalid object name 'TSNone'."));
		}

		[Fact]
		public void Null_comparison_becomes_is_null_test()
		{
			// Comparing with null adds no parameter: the column goes in parentheses, followed by
			// "is null" or, for !=, "is not null".
			Assert.EndsWith(" where ([t0].[name]) is null;", Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name == null, null, null, null)));
			Assert.EndsWith(" where ([t0].[name]) is not null;", Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name != null, null, null, null)));
		}

		[Fact]
		public void In_lists_are_parameters_up_to_ten_values_then_inline()
		{
			var p = new List<SqlParameter>();
			// Two values become two parameters inside in(...).
			Assert.EndsWith(" where [t0].[amount] in(@p0,@p1);", Sql.Text(new SelectStatement(Order.Op.GetValueOperands(), Order.Op.Amount.In(1, 2), null, null, null), p));
			Assert.Equal(2, p.Count);
			var many = Enumerable.Range(1, 11).Cast<object>().ToArray();
			p = new List<SqlParameter>();
			// With eleven values, every value is written into the text and the parameter list
			// stays empty.
			Assert.EndsWith(" where [t0].[amount] not in(1,2,3,4,5,6,7,8,9,10,11);", Sql.Text(new SelectStatement(Order.Op.GetValueOperands(), Order.Op.Amount.NotIn(many), null, null, null), p));
			Assert.Empty(p);
			// An empty list is refused by In itself, before any rendering, so the exception is not
			// wrapped.
			Assert.Throws<ArgumentException>(() => Order.Op.Amount.In(new object[0]));
		}

		[Fact]
		public void Constants_are_inlined_quoted_and_kept_apart_in_cache()
		{
			// AsConstant writes the value into the text instead of a parameter, and a single quote
			// inside it is doubled.
			Assert.EndsWith(" where [t0].[name] = 'O''Neil';", Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name == LiteralOperand.AsConstant("O'Neil"), null, null, null)));
			// A constant of the same shape but a different value renders its own text, so cached
			// text is not shared across different constants.
			Assert.EndsWith(" where [t0].[name] = 'Other';", Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name == LiteralOperand.AsConstant("Other"), null, null, null)));
			// A DateTime constant is refused while rendering; the ArgumentException arrives
			// wrapped by the reflective call.
			var e = Assert.Throws<TargetInvocationException>(() => Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Name == LiteralOperand.AsConstant(DateTime.Now), null, null, null)));
			Assert.IsType<ArgumentException>(e.InnerException);
		}

		[Fact]
		public void Outer_relation_and_collection_include_make_left_outer_joins()
		{
			// Going through CustomerOrNull turns the join into a left outer join.
			Assert.Contains(" from [TSOrder] [t0] left outer join [TSCustomer] [t1] on [t0].[fk_customerId] = [t1].[pk_customerId] where",
				Sql.Text(new SelectStatement(Order.Op.GetValueOperands(), Order.Op.CustomerOrNull.Name == "x", null, null, null)));
			object[] values;
			// Including the collection appends t1's columns after t0's and writes the join
			// condition from the t1 side.
			var text = Sql.Prepared(c => c.Customer.Load(x => x.Name == "A", i => i.OrderOrNullByCustomer), out values);
			Assert.Equal("select [t0].[pk_customerId],[t0].[rowVersion],[t0].[name],[t0].[status]," + OrderColumns.Replace("t0", "t1")
				+ " from [TSCustomer] [t0] left outer join [TSOrder] [t1] on [t1].[fk_customerId] = [t0].[pk_customerId] where [t0].[name] = @p0;" + NL, text);
		}

		[Fact]
		public void Value_converter_turns_compared_value_into_stored_form()
		{
			var p = new List<SqlParameter>();
			// The enum value is passed through its converter, so the parameter holds the stored
			// value 2 rather than the enum.
			Sql.Text(new SelectStatement(Customer.Op.GetValueOperands(), Customer.Op.Status == CustomerStatus.Closed, null, null, null), p);
			Assert.Equal(2, p.Single().Value);
		}

		/// <summary>
		/// Flags combine into one comma-separated hint list in a fixed order: Exclusive with
		/// RepeatableRead gives serializable before xlock. None adds nothing, and Entity stands for
		/// updlock with rowlock.
		/// </summary>
		[Theory]
		[InlineData(TableLock.None, "")]
		[InlineData(TableLock.Update | TableLock.RowLock | TableLock.ReadPast, " with(updlock,rowlock,readpast)")]
		[InlineData(TableLock.Entity, " with(updlock,rowlock)")]
		[InlineData(TableLock.TryRead, " with(nolock)")]
		[InlineData(TableLock.Exclusive | TableLock.RepeatableRead, " with(serializable,xlock)")]
		[InlineData(TableLock.TableSharedLock | TableLock.ReadDoNotOverwrite, " with(tablock,tablockx)")]
		public void Lock_flags_become_table_hints(TableLock tableLock, string hint)
		{
			object[] values;
			// A null filter leaves out the where clause, so the hint comes directly before the
			// ";".
			Assert.Equal("select " + OrderColumns + " from [TSOrder] [t0]" + hint + ";" + NL, Sql.Prepared(c => c.Order.LoadWithLock(null, tableLock), out values));
		}

		[Fact]
		public void Projection_with_aggregate_and_group()
		{
			object[] values;
			// | joins the selected values, Sum wraps the amount in sum(), and the CustomerId
			// argument becomes the group by clause.
			var text = Sql.Prepared(c => c.Load(Order.Op.CustomerId | Order.Op.Amount.Sum(), null, null, null, Order.Op.CustomerId, r => r), out values);
			Assert.Equal("select [t0].[fk_customerId],sum([t0].[amount]) from [TSOrder] [t0] group by [t0].[fk_customerId];" + NL, text);
		}

		[Fact]
		public void Update_through_relation_and_second_batch_are_refused()
		{
			// An update whose filter goes through a relation is refused during rendering, and
			// reflection wraps the exception.
			var e = Assert.Throws<TargetInvocationException>(() => Sql.Text(new UpdateStatement(new List<BinaryOperator> { Order.Op.Amount.Assign(1) }, Order.Op.Customer.Name == "x")));
			Assert.IsType<InvalidOperationException>(e.InnerException);
			var db = new MsSqlDatabase();
			// Only one batch can be open at a time, so a second BeginBatch throws while the first
			// is still open.
			using (db.BeginBatch())
				Assert.Throws<InvalidOperationException>(() => db.BeginBatch());
		}

		[Fact]
		public void Entity_must_be_attached_and_persisted_before_writes()
		{
			var context = new ShopContext(new MsSqlDatabase());
			// An entity created with new instead of through a context set is not attached, so Save
			// throws.
			Assert.Throws<EntityNotAttachedException>(() => new Order().Save());
			// Entities that are attached but not yet stored cannot be deleted, assigned as a
			// relation target, or asked for a related collection.
			Assert.Throws<EntityNotPersistedException>(() => context.Order.New().Delete());
			Assert.Throws<EntityNotPersistedException>(() => context.Order.New().Customer = context.Customer.New());
			Assert.Throws<EntityNotPersistedException>(() => context.Customer.New().OrderByCustomer);
		}
	}
}
