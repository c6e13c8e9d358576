using System.Collections.Generic;
using System.Linq;
using SqlServer;
using Xunit;

namespace Database.Tests
{
	/// <summary>The stand-in's T-SQL to SQLite rewriting and its SQL Server error numbers.</summary>
	public class RewriterTests
	{
		static string[] Split(string batch)
		{
			return SqlRewriter.Split(batch).Select(SqlRewriter.Rewrite).ToArray();
		}

		[Fact]
		public void Batches_split_where_TSql_leaves_out_the_semicolon()
		{
			Assert.Equal(new[] { "update [TSX] set [a] = @p0 where [pk] = @p1", "select cast(changes() as integer)" },
				Split("update [dbo].[TSX] set [a] = @p0 where [pk] = @p1 select convert(int, @@rowcount);"));
			Assert.Equal(new[] { "insert into [TSX] ( [a] ) values ( @p0 )", "select cast(last_insert_rowid() as integer)" },
				Split("insert into [TSX]([a]) values(@p0) select convert(int, SCOPE_IDENTITY())"));
			Assert.Single(Split("insert into [TSX]([a]) select [a] from [TSY]"));
			Assert.Single(Split("ALTER TABLE [dbo].[TSX] ADD CONSTRAINT [FK] FOREIGN KEY ([a]) REFERENCES [dbo].[TSY] ON UPDATE NO ACTION ON DELETE NO ACTION"));
		}

		[Fact]
		public void Selects_lose_hints_and_schema_and_take_limits()
		{
			Assert.Equal(new[] { "select [t0] . [a] from [TSX] [t0] join [TSY] [t1] on [t0] . [b] = [t1] . [pk] where [t1] . [n] = 'Å''s' order by [t0] . [a] desc limit 5" },
				Split("select top 5 [t0].[a] from [TSX] [t0] with(updlock,rowlock,readpast) join [WebTime].[dbo].[TSY] [t1] (nolock) on [t0].[b] = [t1].[pk] where [t1].[n] = N'Å''s' order by [t0].[a] desc"));
			Assert.Equal(new[] { "select [a] from [TSX] where [a] in ( select [a] from [TSY] limit 1 ) limit 2" },
				Split("select top (2) [a] from [TSX] where [a] in (select top 1 [a] from [TSY])"));
			Assert.Equal(new[] { "select [a] from [TSX] order by [a] limit 10 offset 20" },
				Split("select [a] from [TSX] order by [a] offset 20 rows fetch next 10 rows only"));
			Assert.Equal(new[] { "select '" + SqlRewriter.Version + "'", "select count ( * ) from [INFORMATION_SCHEMA_TABLES]" },
				Split("select @@version; select count(*) from INFORMATION_SCHEMA.TABLES"));
		}

		[Fact]
		public void Sql_Server_ddl_and_constraint_errors_come_back_with_SQL_Server_numbers()
		{
			using (var connection = SqliteEngine.Open(":memory:"))
			{
				var engine = new SqliteEngine(connection);
				engine.CreateCatalogViews();
				Run(engine, "CREATE TABLE [dbo].[TSParent]\n(\n[pk] int IDENTITY  NOT NULL, \n[name] nvarchar(50) NOT NULL\n)\nALTER TABLE [dbo].[TSParent]\n  ADD CONSTRAINT [PK_TSParent]\n  PRIMARY KEY ([pk])\n"
					+ "CREATE TABLE [dbo].[TSChild]\n(\n[pk] int IDENTITY  NOT NULL, \n[fk_parent] int NOT NULL\n)\n"
					+ "ALTER TABLE [dbo].[TSChild]\n  ADD CONSTRAINT [FK_TSChild_fk_parent]\n  FOREIGN KEY ([fk_parent])\n  REFERENCES [dbo].[TSParent]\n  ON DELETE NO ACTION\n"
					+ "CREATE UNIQUE INDEX [IX_TSParent_name] ON [dbo].[TSParent] ([name])");
				Assert.Equal(1L, Run(engine, "insert into [TSParent]([name]) values(N'a') select convert(int, SCOPE_IDENTITY())").Last().Rows[0][0]);
				Run(engine, "insert into [TSChild]([fk_parent]) values(1)");

				Assert.Equal(2601, Error(engine, "insert into [TSParent]([name]) values('A')").Number);
				Assert.Equal(2627, Error(engine, "SET IDENTITY_INSERT [TSParent] ON; insert into [TSParent]([pk],[name]) values(1, 'b')").Number);
				Assert.Equal(515, Error(engine, "insert into [TSParent]([name]) values(null)").Number);
				SqlError insert = Error(engine, "insert into [TSChild]([fk_parent]) values(7)");
				Assert.Equal(547, insert.Number);
				Assert.StartsWith("The INSERT statement conflicted with the FOREIGN KEY constraint \"FK_TSChild_fk_parent\"", insert.Message);
				Assert.Contains("table \"dbo.TSParent\", column 'pk'", insert.Message);
				SqlError delete = Error(engine, "delete from [TSParent] where [pk] = 1");
				Assert.StartsWith("The DELETE statement conflicted with the REFERENCE constraint", delete.Message);
				Assert.Contains("table \"dbo.TSChild\", column 'fk_parent'", delete.Message);
				Assert.Equal(1L, Run(engine, "select count(*) from [TSParent]").Last().Rows[0][0]);
				Assert.Equal(new object[] { "TSChild", "FOREIGN KEY" }, Run(engine, "select TABLE_NAME, CONSTRAINT_TYPE from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where CONSTRAINT_NAME = 'FK_TSChild_fk_parent'").Last().Rows[0]);
			}
		}

		static List<Result> Run(SqliteEngine engine, string batch)
		{
			var results = engine.ExecuteBatch(batch, null, null);
			Assert.All(results, r => Assert.Null(r.Error));
			return results;
		}

		static SqlError Error(SqliteEngine engine, string batch)
		{
			return engine.ExecuteBatch(batch, null, null).Last().Error;
		}
	}
}
