// SQL Server stand-in: runs rewritten statements on SQLite, emulates SQL Server's DDL, catalog views and error numbers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
	public class Column
	{
		public string Name, Type, BaseTable, BaseColumn;
		public bool IsKey, IsIdentity;
		public int Scale;
	}

	public class Result
	{
		public List<Column> Columns;
		public List<object[]> Rows;
		public int RecordsAffected = -1;
		public bool Browse;
		public SqlError Error;
	}

	public class SqlError : Exception
	{
		public int Number;
		public SqlError(int number, string message) : base(message) { Number = number; }
	}

	public class SqliteEngine
	{
		public readonly SqliteConnection Connection;
		public string Database = "WebTime";
		public bool BrowseMode, FormatOnly, InTransaction;
		// A begun transaction takes SQLite's one write lock only at its first write (or locking read), as SQL Server
		// locks rows only when they are touched: reads before it run as committed reads and block no other session.
		bool pending;
		// SQL Server locks rows, so a session's writes are not held up by another session's open transaction that touched
		// other rows; SQLite has one writer. A batch that the holder's transaction holds up for the 5 seconds SQL Server's
		// deadlock monitor waits runs in it (on its connection, under its Sync), and so does the rest of its own transaction.
		// Each transaction there begins at a savepoint and every batch run there is logged: one that rolls back goes back to
		// its savepoint and runs again what the others did since; the shared transaction commits when the last one in it
		// ends. (038 seeds its texts on a pool thread while a request's transaction waits for that thread, and calculates
		// an employment's days in one transaction while requests write.)
		static volatile SqliteEngine writer;
		static int ids;
		int id = System.Threading.Interlocked.Increment(ref ids);
		SqliteEngine joinedTo, host;
		public readonly object Sync = new object();
		readonly List<Tuple<SqliteEngine, string, Dictionary<string, object>>> joined = new List<Tuple<SqliteEngine, string, Dictionary<string, object>>>();

		public SqliteEngine(SqliteConnection connection) { Connection = connection; }

		/// <summary>The names SQL Server keeps for constraints, which SQLite does not keep.</summary>
		public const string Constraints = "__constraints";

		public static SqliteConnection Open(string file)
		{
			var connection = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=60");
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "PRAGMA foreign_keys=ON; PRAGMA busy_timeout=60000; create table if not exists [" + Constraints + "] (constraint_name text primary key collate nocase, table_name text collate nocase, constraint_type text)";
				command.ExecuteNonQuery();
			}
			return connection;
		}

		/// <summary>Catalog views that the T-SQL of the project reads (INFORMATION_SCHEMA.X and sys.X, renamed by the rewriter).</summary>
		public void CreateCatalogViews()
		{
			string db = Database.Replace("'", "''");
			Execute("create temp view if not exists [INFORMATION_SCHEMA_SCHEMATA] as select '" + db + "' as CATALOG_NAME, 'dbo' as SCHEMA_NAME, 'dbo' as SCHEMA_OWNER");
			Execute("create temp view if not exists [INFORMATION_SCHEMA_TABLES] as select '" + db + "' as TABLE_CATALOG, 'dbo' as TABLE_SCHEMA, name as TABLE_NAME, 'BASE TABLE' as TABLE_TYPE from main.sqlite_master where type = 'table' and name not like 'sqlite%' and name not like '\\_\\_%' escape '\\'");
			Execute("create temp view if not exists [INFORMATION_SCHEMA_TABLE_CONSTRAINTS] as select '" + db + "' as CONSTRAINT_CATALOG, 'dbo' as CONSTRAINT_SCHEMA, constraint_name as CONSTRAINT_NAME, '" + db + "' as TABLE_CATALOG, 'dbo' as TABLE_SCHEMA, table_name as TABLE_NAME, constraint_type as CONSTRAINT_TYPE from main.[" + Constraints + "]");
			Execute("create temp view if not exists [INFORMATION_SCHEMA_CONSTRAINT_TABLE_USAGE] as select '" + db + "' as TABLE_CATALOG, 'dbo' as TABLE_SCHEMA, table_name as TABLE_NAME, '" + db + "' as CONSTRAINT_CATALOG, 'dbo' as CONSTRAINT_SCHEMA, constraint_name as CONSTRAINT_NAME from main.[" + Constraints + "]");
			Execute("create temp view if not exists [SYS_TABLES] as select name, rowid as object_id, 1 as schema_id, 'U' as type from main.sqlite_master where type = 'table' and name not like 'sqlite%' and name not like '\\_\\_%' escape '\\'");
			Execute("create temp view if not exists [SYSOBJECTS] as select name, rowid as id, case type when 'table' then 'U' else 'I' end as xtype, 1 as uid from main.sqlite_master where name not like 'sqlite%' and name not like '\\_\\_%' escape '\\'");
			// SYS_DATABASES lists only the one database, with a fixed database_id of 5, whereas
			// SQL Server's sys.databases also lists master, tempdb, model and msdb.
			Execute("create temp view if not exists [SYS_DATABASES] as select '" + db + "' as name, 5 as database_id");
			Execute("create temp view if not exists [SYS_SCHEMAS] as select 'dbo' as name, 1 as schema_id");
			// These two views always return no rows, while SQL Server's sys.server_principals and
			// sys.database_principals always hold at least sa and dbo.
			Execute("create temp view if not exists [SYS_SERVER_PRINCIPALS] as select 'sa' as name where 0");
			Execute("create temp view if not exists [SYS_DATABASE_PRINCIPALS] as select 'dbo' as name where 0");
		}

		void Execute(string sql)
		{
			using (var command = Connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}

		object Scalar(string sql)
		{
			using (var command = Connection.CreateCommand())
			{
				command.CommandText = sql;
				return command.ExecuteScalar();
			}
		}

		/// <summary>
		/// Runs each statement of a T-SQL batch; stops at the first error, which ends the list.
		/// </summary>
		public List<Result> ExecuteBatch(string batch, Dictionary<string, object> parameters, Action<string> log)
		{
			SqliteEngine holder = writer;
			// Once joined, its reads run there too, so that it reads what it wrote.
			if (holder != null && holder != this && (InTransaction ? holder == joinedTo || pending && Writes(batch) : Plain(batch, holder != joinedTo)))
			{
				for (int i = 0; i < 50 && holder != joinedTo && writer == holder; i++) System.Threading.Thread.Sleep(100);
				lock (holder.Sync)
				{
					if (writer == holder)
					{
						if (log != null && holder != joinedTo) log("joins the transaction that holds the write lock");
						joinedTo = holder;
						if (InTransaction && pending) holder.Enter(this);
						holder.joined.Add(Tuple.Create(this, batch, parameters));
						return new SqliteEngine(holder.Connection) { id = id, host = holder, Database = Database, BrowseMode = BrowseMode, FormatOnly = FormatOnly }.Run(batch, parameters, log);
					}
				}
			}
			lock (Sync)
			{
				if (writer == this) joined.Add(Tuple.Create(this, batch, parameters));
				return Run(batch, parameters, log);
			}
		}

		/// <summary>A batch that takes the write lock in a transaction: anything but reads without lock hints.</summary>
		static bool Writes(string batch)
		{
			return SqlRewriter.Split(batch).Select(SqlRewriter.Words).Any(words => !words[0].Is("select") && !words[0].Is("set")
				|| words.Any(t => t.Is("updlock") || t.Is("xlock") || t.Is("holdlock") || t.Is("tablockx")));
		}

		/// <summary>A batch of plain reads and writes (no transaction or DDL statement), that writes if write is set.</summary>
		static bool Plain(string batch, bool write)
		{
			var first = SqlRewriter.Split(batch).Select(statement => SqlRewriter.Words(statement)[0]).ToList();
			return (!write || first.Any(t => t.Is("insert") || t.Is("update") || t.Is("delete")))
				&& first.All(t => t.Is("insert") || t.Is("update") || t.Is("delete") || t.Is("select") || t.Is("set"));
		}

		List<Result> Run(string batch, Dictionary<string, object> parameters, Action<string> log)
		{
			var results = new List<Result>();
			foreach (List<Token> statement in SqlRewriter.Split(batch))
			{
				Result result;
				try
				{
					result = ExecuteStatement(SqlRewriter.Words(statement), parameters, log);
				}
				catch (SqlError error)
				{
					result = new Result { Error = error };
				}
				catch (SqliteException ex)
				{
					result = new Result { Error = Translate(ex, SqlRewriter.Words(statement), parameters) };
				}
				catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
				{
					result = new Result { Error = new SqlError(102, ex.Message) };
				}
				if (result == null) continue;
				results.Add(result);
				if (result.Error != null)
				{
					if (log != null) log("error " + result.Error.Number + ": " + result.Error.Message);
					break;
				}
			}
			return results;
		}

		Result ExecuteStatement(List<Token> words, Dictionary<string, object> parameters, Action<string> log)
		{
			// USE, PRINT, GRANT, DENY, DBCC, DECLARE, sp_add procedures and CREATE, DROP or ALTER
			// of databases, logins, users, schemas and roles all do nothing here and succeed,
			// whereas SQL Server carries them out; in particular, DECLARE declares no variable.
			Token first = words[0];
			string second = words.Count > 1 ? words[1].Text.ToLowerInvariant() : "";
			// T-SQL's + joins strings: next to a string literal or a string parameter it is SQLite's ||.
			object value;
			Func<Token, bool> text = t => t.Kind == TokenKind.String || t.Kind == TokenKind.Param && parameters != null && parameters.TryGetValue(t.Text, out value) && value is string;
			for (int i = 1; i < words.Count - 1; i++)
				if (words[i].Kind == TokenKind.Punct && words[i].Text == "+" && (text(words[i - 1]) || text(words[i + 1]))) words[i] = new Token(TokenKind.Punct, "||");

			// Statements with no counterpart in a one-file SQLite database.
			if (first.Is("use") || first.Is("print") || first.Is("grant") || first.Is("deny") || first.Is("dbcc") || first.Is("declare")
				|| (first.Is("exec") || first.Is("execute")) && words.Count > 1 && words[1].Name.StartsWith("sp_add", StringComparison.OrdinalIgnoreCase)
				|| (first.Is("create") || first.Is("drop") || first.Is("alter")) && (second == "database" || second == "login" || second == "user" || second == "schema" || second == "role" || second == "authorization"))
				return new Result();
			// Only NO_BROWSETABLE and FMTONLY are kept; every other SET option is accepted and
			// ignored, and a SET whose last word is not ON counts as OFF.
			if (first.Is("set"))
			{
				bool on = words.Last().Is("on");
				if (second == "no_browsetable") BrowseMode = on;
				if (second == "fmtonly") FormatOnly = on;
				return new Result();
			}
			// A nested BEGIN TRAN does not count up, so one COMMIT ends the transaction; in SQL
			// Server, each BEGIN TRAN raises @@TRANCOUNT and only the outermost COMMIT commits.
			if (first.Is("begin") && (second == "tran" || second == "transaction")) { Begin(); return new Result(); }
			if ((first.Is("commit") || first.Is("rollback")) && (words.Count == 1 || second == "tran" || second == "transaction" || second == "work"))
			{
				if (words.Count > 2 && first.Is("rollback")) { (host ?? this).Undo(id, words[2].Name); return new Result(); }
				if (first.Is("commit")) Commit(); else Rollback();
				return new Result();
			}
			if (first.Is("save") && (second == "tran" || second == "transaction")) { Open(); Execute("savepoint [" + id + "_" + words[2].Name + "]"); return new Result(); }
			// Only IF [NOT] EXISTS is handled; any other IF condition, which SQL Server accepts,
			// fails here with error 102.
			if (first.Is("if")) return If(words, parameters, log);
			if (FormatOnly && !first.Is("select")) return new Result();

			string sql;
			if (first.Is("create") && second == "table") sql = CreateTable(words);
			else if (first.Is("alter") && second == "table") sql = AlterTable(words);
			else if (first.Is("create") && (second == "index" || second == "unique" || second == "clustered" || second == "nonclustered")) sql = SqlRewriter.Rewrite(words.Where(t => !t.Is("clustered") && !t.Is("nonclustered")).ToList());
			else if (first.Is("drop") && second == "table")
			{
				// Because of if exists, dropping a table that does not exist succeeds silently,
				// where SQL Server raises an error.
				sql = "drop table if exists " + SqlRewriter.Rewrite(words.Skip(2).ToList());
				Execute("delete from [" + Constraints + "] where table_name = '" + words.Last().Name.Replace("'", "''") + "'");
			}
			else sql = SqlRewriter.Rewrite(words);
			if (sql == null) return new Result();
			if (log != null) log("sqlite: " + sql);
			if (!first.Is("select") || words.Any(t => t.Is("updlock") || t.Is("xlock") || t.Is("holdlock") || t.Is("tablockx"))) Open();
			return Run(sql, parameters);
		}

		Result Run(string sql, Dictionary<string, object> parameters)
		{
			using (var command = Connection.CreateCommand())
			{
				command.CommandText = sql;
				if (parameters != null)
				{
					foreach (var parameter in parameters)
					{
						if (Regex.IsMatch(sql, Regex.Escape(parameter.Key) + @"\b", RegexOptions.IgnoreCase))
							command.Parameters.Add(new SqliteParameter(parameter.Key, ToSqlite(parameter.Value)));
					}
				}
				using (var reader = command.ExecuteReader())
				{
					var result = new Result();
					if (reader.FieldCount == 0)
					{
						result.RecordsAffected = reader.RecordsAffected;
						return result;
					}
					result.Columns = Describe(reader);
					result.Browse = BrowseMode;
					result.Rows = new List<object[]>();
					while (!FormatOnly && reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
						{
							row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
						}
						result.Rows.Add(row);
					}
					foreach (Column column in result.Columns.Where(c => c.Type == null))
					{
						int index = result.Columns.IndexOf(column);
						object sample = result.Rows.Select(r => r[index]).FirstOrDefault(v => v != null);
						// A column without a declared type takes its type from its first non-null
						// value: for example, 5000000000 gives bigint, and no value at all gives
						// nvarchar. SQL Server reports the column's real type instead.
						column.Type = sample is long ? ((long)sample >= int.MinValue && (long)sample <= int.MaxValue ? "int" : "bigint")
							: sample is double ? "float" : sample is byte[] ? "varbinary" : "nvarchar";
					}
					return result;
				}
			}
		}

		List<Column> Describe(SqliteDataReader reader)
		{
			var columns = new List<Column>();
			DataTable schema = null;
			try { schema = reader.GetSchemaTable(); } catch (Exception) { }
			for (int i = 0; i < reader.FieldCount; i++)
			{
				string declared = reader.GetDataTypeName(i);
				var column = new Column { Name = reader.GetName(i) };
				if (!string.IsNullOrEmpty(declared) && Regex.IsMatch(declared, "^[A-Za-z]"))
				{
					Match m = Regex.Match(declared, @"^\s*(\w+)\s*(?:\(\s*\w+\s*(?:,\s*(\d+))?\))?");
					column.Type = m.Groups[1].Value.ToLowerInvariant();
					if (column.Type == "integer") column.Type = "int";
					column.Scale = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : column.Type.EndsWith("money") ? 4 : 0;
				}
				if (schema != null && i < schema.Rows.Count)
				{
					DataRow row = schema.Rows[i];
					column.BaseTable = row["BaseTableName"] as string;
					column.BaseColumn = row["BaseColumnName"] as string;
					column.IsKey = row["IsKey"] is bool && (bool)row["IsKey"];
					column.IsIdentity = row["IsAutoIncrement"] is bool && (bool)row["IsAutoIncrement"];
				}
				columns.Add(column);
			}
			return columns;
		}

		/// <summary>Values as SQLite stores them: dates as sortable text, guids as text, booleans as 0/1, decimals as reals.</summary>
		public static object ToSqlite(object value)
		{
			if (value == null || value is DBNull) return DBNull.Value;
			if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			if (value is Guid) return ((Guid)value).ToString().ToUpperInvariant();
			if (value is bool) return (bool)value ? 1L : 0L;
			// A decimal becomes a double, so digits beyond double precision are lost, which SQL
			// Server's decimal keeps.
			if (value is decimal) return (double)(decimal)value;
			return value;
		}

		public void Begin()
		{
			if (!InTransaction) pending = true;
			InTransaction = true;
		}

		void Open()
		{
			if (pending && writer != this) { Execute("begin immediate"); writer = this; }
			if (pending) Enter(this);
		}

		/// <summary>A session's transaction begins in this one's: at a savepoint, logged.</summary>
		void Enter(SqliteEngine session)
		{
			session.pending = false;
			joined.Add(Tuple.Create(session, "save transaction [#]", (Dictionary<string, object>)null));
			Execute("savepoint [" + session.id + "_#]");
		}

		public void Commit()
		{
			SqliteEngine holder = InTransaction && !pending && joinedTo != null ? joinedTo : this;
			lock (holder.Sync)
			{
				InTransaction = pending = false;
				holder.End();
			}
		}

		public void Rollback()
		{
			bool entered = InTransaction && !pending;
			SqliteEngine holder = entered && joinedTo != null ? joinedTo : this;
			lock (holder.Sync)
			{
				InTransaction = pending = false;
				if (entered && writer == holder) holder.Undo(id, "#");
				holder.End();
			}
		}

		/// <summary>Goes back to a session's savepoint in this transaction and runs again what the other sessions did since.</summary>
		void Undo(int session, string savepoint)
		{
			int from = Math.Max(0, joined.FindLastIndex(j => j.Item1.id == session && j.Item2 == "save transaction [" + savepoint + "]"));
			try { Execute("rollback to [" + session + "_" + savepoint + "]"); } catch (SqliteException) { return; }
			var since = joined.Skip(from).Where(j => j.Item1.id != session || j.Item2 == "save transaction [" + savepoint + "]").ToList();
			joined.RemoveRange(from, joined.Count - from);
			joined.AddRange(since);
			foreach (var batch in since.Where(j => j.Item1.id != session))
				new SqliteEngine(Connection) { id = batch.Item1.id, host = this, Database = Database }.Run(batch.Item2, batch.Item3, null);
		}

		/// <summary>Commits the shared transaction when no session's transaction is left in it.</summary>
		void End()
		{
			if (writer != this || InTransaction && !pending || joined.Any(j => j.Item1.InTransaction && !j.Item1.pending && j.Item1.joinedTo == this)) return;
			try { Execute("commit"); } catch (SqliteException) { }
			writer = null;
			foreach (var batch in joined) batch.Item1.joinedTo = null;
			joined.Clear();
		}

		/// <summary>IF [NOT] EXISTS (query) statement [ELSE statement]</summary>
		Result If(List<Token> words, Dictionary<string, object> parameters, Action<string> log)
		{
			int i = 1;
			bool negate = words[i].Is("not");
			if (negate) i++;
			if (!words[i].Is("exists")) throw new NotSupportedException("Only IF [NOT] EXISTS is supported.");
			int close = SqlRewriter.FindClose(words, i + 1);
			Result test = Run("select exists(" + SqlRewriter.Rewrite(words.GetRange(i + 2, close - i - 2)) + ")", parameters);
			bool condition = Convert.ToInt64(test.Rows[0][0]) != 0 ^ negate;
			var rest = words.Skip(close + 1).ToList();
			int elseIndex = rest.FindIndex(t => t.Is("else"));
			var branch = condition ? (elseIndex < 0 ? rest : rest.Take(elseIndex).ToList()) : (elseIndex < 0 ? new List<Token>() : rest.Skip(elseIndex + 1).ToList());
			branch = branch.Where(t => !t.Is("begin") && !t.Is("end")).ToList();
			return branch.Count == 0 ? new Result() : ExecuteStatement(branch, parameters, log);
		}

		/// <summary>
		/// CREATE TABLE: an IDENTITY column becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT (and the table's primary
		/// key constraint on it goes), text columns compare without case as SQL Server's default collation does.
		/// </summary>
		string CreateTable(List<Token> words)
		{
			int open = words.FindIndex(t => t.Text == "(");
			int close = SqlRewriter.FindClose(words, open);
			string name = SqlRewriter.Rewrite(words.GetRange(2, open - 2));
			var definitions = SplitTop(words.GetRange(open + 1, close - open - 1));
			string identity = null;
			var parts = new List<string>();
			foreach (var definition in definitions)
			{
				if (definition[0].Is("constraint") || definition[0].Is("primary") || definition[0].Is("unique") || definition[0].Is("foreign"))
				{
					if (definition[0].Is("constraint")) Record(definition[1].Name, words[open - 1].Name, definition[2]);
					parts.Add(null);
					continue;
				}
				var column = definition.ToList();
				int identityIndex = column.FindIndex(t => t.Is("identity"));
				if (identityIndex >= 0)
				{
					int end = identityIndex + 1 < column.Count && column[identityIndex + 1].Text == "(" ? SqlRewriter.FindClose(column, identityIndex + 1) : identityIndex;
					column.RemoveRange(identityIndex, end - identityIndex + 1);
					identity = column[0].Name;
					parts.Add(column[0].Text + " INTEGER PRIMARY KEY AUTOINCREMENT " + SqlRewriter.Rewrite(column.Skip(TypeEnd(column)).ToList()));
					continue;
				}
				string text = SqlRewriter.Rewrite(column);
				// SQLite's NOCASE folds only ASCII letters, so non-ASCII letters still compare
				// with case, unlike SQL Server's case-insensitive collations.
				if (column.Count > 1 && SqlRewriter.IsText(column[1].Name)) text += " COLLATE NOCASE";
				parts.Add(text);
			}
			for (int i = 0; i < definitions.Count; i++)
			{
				if (parts[i] != null) continue;
				var definition = definitions[i];
				int key = definition.FindIndex(t => t.Is("primary"));
				if (key >= 0 && identity != null && Columns(definition, key).SequenceEqual(new[] { identity }, StringComparer.OrdinalIgnoreCase)) continue;
				parts[i] = SqlRewriter.Rewrite(definition);
			}
			return "create table " + name + " (" + string.Join(", ", parts.Where(p => p != null)) + ")";
		}

		static int TypeEnd(List<Token> column)
		{
			return column.Count > 2 && column[2].Text == "(" ? SqlRewriter.FindClose(column, 2) + 1 : 2;
		}

		static List<List<Token>> SplitTop(List<Token> tokens)
		{
			var parts = new List<List<Token>> { new List<Token>() };
			int depth = 0;
			foreach (Token t in tokens)
			{
				if (t.Text == "(") depth++;
				if (t.Text == ")") depth--;
				if (depth == 0 && t.Text == ",") { parts.Add(new List<Token>()); continue; }
				parts[parts.Count - 1].Add(t);
			}
			return parts.Where(p => p.Count > 0).ToList();
		}

		/// <summary>The column names in the parenthesis that follows words[from].</summary>
		static List<string> Columns(List<Token> words, int from)
		{
			int open = words.FindIndex(from, t => t.Text == "(");
			int close = SqlRewriter.FindClose(words, open);
			return words.GetRange(open + 1, close - open - 1).Where(t => t.IsName && !t.Is("asc") && !t.Is("desc")).Select(t => t.Name).ToList();
		}

		/// <summary>
		/// ALTER TABLE: SQLite adds columns only, so a primary key or unique constraint becomes a unique index, a foreign
		/// key is written into the table's definition, defaults and checks are left out.
		/// </summary>
		string AlterTable(List<Token> words)
		{
			string table = words.Count > 4 && words[3].Text == "." ? words[4].Name : words[2].Name;
			words = words.Where(t => !(t.Is("with") || t.Is("check") || t.Is("nocheck"))).ToList();
			int addIndex = words.FindIndex(t => t.Is("add"));
			int dropIndex = words.FindIndex(t => t.Is("drop"));
			if (addIndex >= 0 && words[addIndex + 1].Is("constraint"))
			{
				string constraint = words[addIndex + 2].Name;
				Token kind = words[addIndex + 3];
				Record(constraint, table, kind);
				if (kind.Is("primary") || kind.Is("unique"))
				{
					var columns = Columns(words, addIndex + 3);
					if (kind.Is("primary") && columns.SequenceEqual(PrimaryKey(table), StringComparer.OrdinalIgnoreCase)) return null;
					return "create unique index [" + constraint + "] on [" + table + "] (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ")";
				}
				if (kind.Is("foreign"))
				{
					var definition = words.Skip(addIndex + 1).Where(t => !t.Is("not") && !t.Is("for") && !t.Is("replication")).ToList();
					AddToDefinition(table, SqlRewriter.Rewrite(definition));
					return null;
				}
				return null;
			}
			if (addIndex >= 0)
			{
				foreach (var column in SplitTop(words.Skip(addIndex + 1).ToList()))
				{
					string text = SqlRewriter.Rewrite(column);
					if (column.Count > 1 && SqlRewriter.IsText(column[1].Name)) text += " COLLATE NOCASE";
					Execute("alter table [" + table + "] add column " + text);
				}
				return null;
			}
			if (dropIndex >= 0 && words[dropIndex + 1].Is("constraint"))
			{
				// Dropping a constraint that does not exist, or one kept as a foreign key in the
				// table's definition, gives no error and leaves the table as it was; SQL Server
				// drops the constraint or raises an error.
				Execute("drop index if exists [" + words[dropIndex + 2].Name + "]");
				Record(words[dropIndex + 2].Name, null, null);
				return null;
			}
			if (dropIndex >= 0 && words[dropIndex + 1].Is("column")) return "alter table [" + table + "] drop column [" + words[dropIndex + 2].Name + "]";
			return null;
		}

		void Record(string constraint, string table, Token kind)
		{
			using (var command = Connection.CreateCommand())
			{
				command.CommandText = table == null ? "delete from [" + Constraints + "] where constraint_name = @c"
					: "insert or replace into [" + Constraints + "] values (@c, @t, @k)";
				command.Parameters.Add(new SqliteParameter("@c", constraint));
				command.Parameters.Add(new SqliteParameter("@t", table));
				command.Parameters.Add(new SqliteParameter("@k", kind == null ? null : kind.Is("primary") ? "PRIMARY KEY" : kind.Is("foreign") ? "FOREIGN KEY" : kind.Text.ToUpperInvariant()));
				command.ExecuteNonQuery();
			}
		}

		List<string> PrimaryKey(string table)
		{
			var key = new List<string>();
			using (var command = Connection.CreateCommand())
			{
				command.CommandText = "select name from pragma_table_info(@t) where pk > 0 order by pk";
				command.Parameters.Add(new SqliteParameter("@t", table));
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read()) key.Add(reader.GetString(0));
				}
			}
			return key;
		}

		/// <summary>Appends a table constraint to the stored CREATE TABLE text (SQLite has no ALTER TABLE ADD CONSTRAINT).</summary>
		void AddToDefinition(string table, string constraint)
		{
			long version = Convert.ToInt64(Scalar("PRAGMA schema_version"));
			Execute("PRAGMA writable_schema=ON");
			try
			{
				using (var command = Connection.CreateCommand())
				{
					command.CommandText = "update sqlite_master set sql = substr(sql, 1, length(rtrim(sql)) - 1) || ', ' || @c || ')' where type = 'table' and name = @t";
					command.Parameters.Add(new SqliteParameter("@c", constraint));
					command.Parameters.Add(new SqliteParameter("@t", table));
					if (command.ExecuteNonQuery() == 0) throw new SqlError(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
				}
				Execute("PRAGMA schema_version=" + (version + 1));
			}
			finally
			{
				Execute("PRAGMA writable_schema=OFF");
			}
		}

		/// <summary>SQLite's constraint errors as SQL Server's: 2627/2601 unique keys, 547 foreign keys, 515 nulls, 1205 locks.</summary>
		SqlError Translate(SqliteException ex, List<Token> words, Dictionary<string, object> parameters)
		{
			string message = ex.Message;
			Match m;
			if ((m = Regex.Match(message, @"UNIQUE constraint failed: (\w+)\.(\w+)((?:, \w+\.\w+)*)")).Success)
			{
				string table = m.Groups[1].Value;
				var columns = new[] { m.Groups[2].Value }.Concat(Regex.Matches(m.Groups[3].Value, @"\.(\w+)").Cast<Match>().Select(x => x.Groups[1].Value)).ToList();
				if (columns.SequenceEqual(PrimaryKey(table), StringComparer.OrdinalIgnoreCase))
					return new SqlError(2627, string.Format("Violation of PRIMARY KEY constraint 'PK_{0}'. Cannot insert duplicate key in object 'dbo.{0}'.", table));
				string index = UniqueIndex(table, columns);
				if (index != null && !Regex.IsMatch(index, "^(UQ|UK|PK)", RegexOptions.IgnoreCase))
					return new SqlError(2601, string.Format("Cannot insert duplicate key row in object 'dbo.{0}' with unique index '{1}'.", table, index));
				return new SqlError(2627, string.Format("Violation of UNIQUE KEY constraint '{1}'. Cannot insert duplicate key in object 'dbo.{0}'.", table, index));
			}
			if (message.Contains("FOREIGN KEY constraint failed")) return ForeignKeyError(words, parameters);
			if ((m = Regex.Match(message, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
				return new SqlError(515, string.Format("Cannot insert the value NULL into column '{1}', table '{2}.dbo.{0}'; column does not allow nulls. {3} fails.", m.Groups[1].Value, m.Groups[2].Value, Database, words[0].Text.ToUpperInvariant()));
			if (message.Contains("locked") || message.Contains("busy"))
				return new SqlError(1205, "Transaction was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.");
			if (message.Contains("no such table"))
				return new SqlError(208, "Invalid object name '" + Regex.Match(message, @"no such table: ([\w.]+)").Groups[1].Value + "'.");
			if (message.Contains("no such column"))
				return new SqlError(207, "Invalid column name '" + Regex.Match(message, @"no such column: ([\w.]+)").Groups[1].Value + "'.");
			// Every other SQLite error comes out as number 102, SQL Server's syntax error,
			// whatever its cause.
			return new SqlError(102, message.Replace("\r", "").Replace("\n", " "));
		}

		string UniqueIndex(string table, List<string> columns)
		{
			using (var command = Connection.CreateCommand())
			{
				command.CommandText = "select il.name, group_concat(ii.name) from pragma_index_list(@t) il, pragma_index_info(il.name) ii where il.[unique] = 1 group by il.name";
				command.Parameters.Add(new SqliteParameter("@t", table));
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						if (reader.GetString(1).Split(',').SequenceEqual(columns, StringComparer.OrdinalIgnoreCase)) return reader.GetString(0);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Runs the failed statement again with deferred foreign keys inside a savepoint, reads which key it breaks from
		/// SQLite's foreign_key_check, and undoes it.
		/// </summary>
		SqlError ForeignKeyError(List<Token> words, Dictionary<string, object> parameters)
		{
			string verb = words[0].Text.ToUpperInvariant();
			string child = null, parent = null, from = null, to = null;
			try
			{
				Execute("savepoint fk_probe");
				try
				{
					Execute("PRAGMA defer_foreign_keys=ON");
					Run(SqlRewriter.Rewrite(words), parameters);
					using (var command = Connection.CreateCommand())
					{
						command.CommandText = "select c.[table], c.parent, f.[from], f.[to] from pragma_foreign_key_check c, pragma_foreign_key_list(c.[table]) f where f.id = c.fkid limit 1";
						using (var reader = command.ExecuteReader())
						{
							if (reader.Read())
							{
								child = reader.GetString(0); parent = reader.GetString(1); from = reader.GetString(2);
								to = reader.IsDBNull(3) ? PrimaryKey(parent).FirstOrDefault() : reader.GetString(3);
							}
						}
					}
				}
				finally
				{
					Execute("rollback to fk_probe");
					Execute("release fk_probe");
					Execute("PRAGMA defer_foreign_keys=OFF");
				}
			}
			catch (SqliteException) { }
			// The constraint name is made up from the child table and column, not taken from the
			// constraint as SQL Server's message does.
			string constraint = "FK_" + child + "_" + from;
			if (verb == "DELETE")
				return new SqlError(547, string.Format("The DELETE statement conflicted with the REFERENCE constraint \"{0}\". The conflict occurred in database \"{1}\", table \"dbo.{2}\", column '{3}'.", constraint, Database, child, from));
			return new SqlError(547, string.Format("The {0} statement conflicted with the FOREIGN KEY constraint \"{1}\". The conflict occurred in database \"{2}\", table \"dbo.{3}\", column '{4}'.", verb, constraint, Database, parent, to));
		}
	}
}
