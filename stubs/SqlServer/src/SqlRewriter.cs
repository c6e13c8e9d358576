// SQL Server stand-in: splits T-SQL batches into statements and rewrites them into SQLite's dialect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
	public enum TokenKind { Word, Quoted, String, Number, Param, Variable, Punct, Space }

	public class Token
	{
		public TokenKind Kind;
		public string Text;
		public Token(TokenKind kind, string text) { Kind = kind; Text = text; }
		public bool Is(string word) { return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
		public bool IsName { get { return Kind == TokenKind.Word || Kind == TokenKind.Quoted; } }
		/// <summary>The name without brackets or quotes.</summary>
		public string Name { get { return Kind == TokenKind.Quoted ? Text.Substring(1, Text.Length - 2) : Text; } }
		public override string ToString() { return Text; }
	}

	public static class SqlRewriter
	{
		public const string Version = "Microsoft SQL Server 2012 - 11.0.2100.60 (SQLite stand-in)";

		static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"nolock", "updlock", "rowlock", "readpast", "serializable", "xlock", "tablock", "tablockx", "holdlock",
			"paglock", "readcommitted", "readuncommitted", "repeatableread", "nowait", "readcommittedlock" };

		static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"select", "insert", "update", "delete", "create", "alter", "drop", "declare", "if", "exec", "execute",
			"print", "truncate", "use", "grant", "set", "begin", "commit", "rollback", "save" };

		static readonly HashSet<string> NoSplitAfter = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"on", "delete", "update", "insert", "for", "not", "exists", "as", "else", "union", "all", "then", "of" };

		public static List<Token> Tokenize(string sql)
		{
			var tokens = new List<Token>();
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				int start = i;
				if (char.IsWhiteSpace(c))
				{
					while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
					tokens.Add(new Token(TokenKind.Space, " "));
				}
				else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					while (i < sql.Length && sql[i] != '\n') i++;
					tokens.Add(new Token(TokenKind.Space, " "));
				}
				else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? sql.Length : end + 2;
					tokens.Add(new Token(TokenKind.Space, " "));
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
				{
					if (c != '\'') i++;
					i++;
					while (i < sql.Length && !(sql[i] == '\'' && (i + 1 >= sql.Length || sql[i + 1] != '\''))) i += sql[i] == '\'' ? 2 : 1;
					i++;
					string text = sql.Substring(start, Math.Min(i, sql.Length) - start);
					tokens.Add(new Token(TokenKind.String, c == '\'' ? text : text.Substring(1)));
				}
				else if (c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : '"';
					i = sql.IndexOf(close, i + 1);
					i = i < 0 ? sql.Length : i + 1;
					tokens.Add(new Token(TokenKind.Quoted, "[" + sql.Substring(start + 1, i - start - 2) + "]"));
				}
				else if (c == '@')
				{
					i++;
					if (i < sql.Length && sql[i] == '@') i++;
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_')) i++;
					string text = sql.Substring(start, i - start);
					tokens.Add(new Token(text.StartsWith("@@") ? TokenKind.Variable : TokenKind.Param, text));
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
				{
					while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
					tokens.Add(new Token(TokenKind.Number, sql.Substring(start, i - start)));
				}
				else if (char.IsLetter(c) || c == '_' || c == '#')
				{
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
					tokens.Add(new Token(TokenKind.Word, sql.Substring(start, i - start)));
				}
				else
				{
					i++;
					if (i < sql.Length && ((c == '<' && (sql[i] == '=' || sql[i] == '>')) || ((c == '>' || c == '!') && sql[i] == '='))) i++;
					tokens.Add(new Token(TokenKind.Punct, sql.Substring(start, i - start)));
				}
			}
			return tokens;
		}

		/// <summary>Splits a script at its GO lines.</summary>
		public static IEnumerable<string> SplitGo(string script)
		{
			return Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(s => s.Trim().Length > 0);
		}

		/// <summary>
		/// Splits a batch into statements: at semicolons, and before a keyword that starts a new statement
		/// where T-SQL leaves the semicolon out ("update ... select convert(int, @@rowcount)").
		/// </summary>
		public static List<List<Token>> Split(string batch)
		{
			var statements = new List<List<Token>>();
			var current = new List<Token>();
			int depth = 0;
			Token previous = null;
			foreach (Token token in Tokenize(batch))
			{
				if (token.Kind == TokenKind.Punct && token.Text == "(") depth++;
				if (token.Kind == TokenKind.Punct && token.Text == ")") depth--;
				if (depth == 0 && token.Kind == TokenKind.Punct && token.Text == ";")
				{
					Add(statements, current);
					current = new List<Token>();
					previous = null;
					continue;
				}
				if (depth == 0 && previous != null && token.Kind == TokenKind.Word && StatementStarts.Contains(token.Text)
					&& !(previous.Kind == TokenKind.Word && NoSplitAfter.Contains(previous.Text)) && StartsNew(current, token))
				{
					Add(statements, current);
					current = new List<Token>();
				}
				current.Add(token);
				if (token.Kind != TokenKind.Space) previous = token;
			}
			Add(statements, current);
			return statements;
		}

		static bool StartsNew(List<Token> current, Token token)
		{
			Token first = current.FirstOrDefault(t => t.Kind != TokenKind.Space);
			if (first == null) return false;
			if (first.Is("if") || first.Is("create") && current.Any(t => t.Is("view") || t.Is("trigger") || t.Is("procedure"))) return false;
			if (token.Is("select"))
			{
				if (first.Is("insert")) return current.Any(t => t.Is("values"));
				return first.Is("update") || first.Is("delete") || first.Is("set") || first.Is("exec") || first.Is("drop") || first.Is("create") || first.Is("alter");
			}
			if (token.Is("set")) return !first.Is("update");
			return true;
		}

		static void Add(List<List<Token>> statements, List<Token> statement)
		{
			if (statement.Any(t => t.Kind != TokenKind.Space)) statements.Add(statement);
		}

		public static string Join(IEnumerable<Token> tokens)
		{
			var text = new StringBuilder();
			foreach (Token t in tokens) text.Append(t.Text);
			return text.ToString().Trim();
		}

		/// <summary>Significant tokens (no whitespace) of a statement.</summary>
		public static List<Token> Words(IEnumerable<Token> tokens)
		{
			return tokens.Where(t => t.Kind != TokenKind.Space).ToList();
		}

		/// <summary>
		/// Rewrites the expressions of one statement: names lose their schema, table hints go, "top n" becomes
		/// "limit n", SQL Server's functions and variables become SQLite's.
		/// </summary>
		public static string Rewrite(List<Token> statement)
		{
			var input = Words(statement);
			var output = new List<string>();
			var limits = new Dictionary<int, string>();
			int depth = 0;
			bool ddl = input.Count > 0 && (input[0].Is("create") || input[0].Is("alter"));
			for (int i = 0; i < input.Count; i++)
			{
				Token t = input[i];
				Token next = i + 1 < input.Count ? input[i + 1] : null;
				if (t.Kind == TokenKind.Punct && t.Text == "(") depth++;
				if (t.Kind == TokenKind.Punct && t.Text == ")")
				{
					CloseLimit(output, limits, depth);
					depth--;
				}
				// Schema-qualified names: [db].[dbo].[T] and dbo.T become T; INFORMATION_SCHEMA.X and sys.X name views.
				if (t.IsName && next != null && next.Text == "." && i + 2 < input.Count && input[i + 2].IsName)
				{
					if (i + 4 < input.Count && input[i + 3].Text == "." && input[i + 4].IsName) { i += 1; continue; }
					string schema = t.Name;
					if (schema.Equals("dbo", StringComparison.OrdinalIgnoreCase)) { i += 1; continue; }
					if (schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) || schema.Equals("sys", StringComparison.OrdinalIgnoreCase))
					{
						output.Add("[" + schema.ToUpperInvariant() + "_" + input[i + 2].Name.ToUpperInvariant() + "]");
						i += 2;
						continue;
					}
				}
				if (t.Is("top") && i > 0 && (input[i - 1].Is("select") || input[i - 1].Is("distinct")) && next != null)
				{
					if (next.Text == "(")
					{
						int close = FindClose(input, i + 1);
						limits[depth] = Join(input.Skip(i + 2).Take(close - i - 2));
						i = close;
					}
					else
					{
						limits[depth] = next.Text;
						i++;
					}
					continue;
				}
				// Table hints: "with(updlock,rowlock)", "(nolock)"; index options "with (pad_index = off)".
				if ((t.Is("with") && next != null && next.Text == "(") || (t.Text == "(" && i > 0 && input[i - 1].IsName && next != null && Hints.Contains(next.Text)))
				{
					int open = t.Text == "(" ? i : i + 1;
					int close = FindClose(input, open);
					var inner = input.Skip(open + 1).Take(close - open - 1).ToList();
					if (inner.All(x => x.Text == "," || Hints.Contains(x.Text)) || (ddl && inner.Any(x => x.Text == "=")))
					{
						if (t.Text == "(") depth--;
						i = close;
						continue;
					}
				}
				if (t.Kind == TokenKind.Variable)
				{
					output.Add(Variable(t.Text));
					continue;
				}
				if (t.Kind == TokenKind.Word && next != null && next.Text == "(")
				{
					string function = Function(t.Text);
					if (function != null)
					{
						int close = FindClose(input, i + 1);
						output.Add(function);
						i = close;
						continue;
					}
					if (t.Is("convert") || t.Is("cast") || t.Is("object_id"))
					{
						int close = FindClose(input, i + 1);
						output.Add(Conversion(t, input.GetRange(i + 2, close - i - 2)));
						i = close;
						continue;
					}
					if (t.Is("isnull")) { output.Add("ifnull"); continue; }
					// len and datalength both become length, which counts characters including
					// trailing spaces; SQL Server's len leaves trailing spaces out, and its
					// datalength counts bytes.
					if (t.Is("len") || t.Is("datalength")) { output.Add("length"); continue; }
				}
				if (t.Is("offset") && next != null && i + 2 < input.Count && input[i + 2].Is("rows"))
				{
					// offset n rows fetch next m rows only
					string offset = next.Text, fetch = "-1";
					i += 2;
					if (i + 3 < input.Count && input[i + 1].Is("fetch"))
					{
						fetch = input[i + 3].Text;
						i += 5;
					}
					output.Add("limit " + fetch + " offset " + offset);
					continue;
				}
				if (ddl && (t.Is("clustered") || t.Is("nonclustered"))) continue;
				if (ddl && (t.Is("on") || t.Is("textimage_on")) && next != null && next.Name.Equals("primary", StringComparison.OrdinalIgnoreCase)) { i++; continue; }
				if (t.Is("collate") && next != null) { i++; continue; }
				if (t.Kind == TokenKind.Punct && t.Text == "(" && next != null && next.Is("max") && i + 2 < input.Count && input[i + 2].Text == ")") { i += 2; depth--; continue; }
				output.Add(t.Text);
			}
			CloseLimit(output, limits, 0);
			return string.Join(" ", output);
		}

		static void CloseLimit(List<string> output, Dictionary<int, string> limits, int depth)
		{
			string limit;
			if (limits.TryGetValue(depth, out limit))
			{
				output.Add("limit " + limit);
				limits.Remove(depth);
			}
		}

		public static int FindClose(List<Token> tokens, int open)
		{
			int depth = 0;
			for (int i = open; i < tokens.Count; i++)
			{
				if (tokens[i].Text == "(") depth++;
				if (tokens[i].Text == ")" && --depth == 0) return i;
			}
			throw new FormatException("Missing ')'");
		}

		static string Variable(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "@@rowcount": return "changes()";
				case "@@identity": return "last_insert_rowid()";
				case "@@version": return "'" + Version + "'";
				// @@spid is always 51 and @@error and @@trancount always 0 here, where SQL Server
				// gives the session id, the last statement's error number and the count of open
				// transactions; @@servername below is fixed as well.
				case "@@spid": return "51";
				case "@@error": case "@@trancount": return "0";
				case "@@servername": return "'localhost'";
				// Any other @@ variable throws here rather than giving the value SQL Server would.
				default: throw new NotSupportedException("Variable " + name + " is not supported.");
			}
		}

		static string Function(string name)
		{
			switch (name.ToLowerInvariant())
			{
				// The arguments of these functions are dropped, so ident_current('T') gives the
				// last rowid inserted on this connection whatever table it names, unlike SQL
				// Server, which gives the last identity of that table.
				case "scope_identity": case "ident_current": return "last_insert_rowid()";
				// Dates come out as text with milliseconds, in local time or UTC, rather than as a
				// datetime value.
				case "getdate": case "current_timestamp": case "sysdatetime": return "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
				case "getutcdate": case "sysutcdatetime": return "strftime('%Y-%m-%d %H:%M:%f','now')";
				// The random bytes are laid out as 8-4-4-4-12 hex digits, but the version and
				// variant bits of a SQL Server GUID are not set.
				case "newid": return "upper(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))";
				// db_name is always 'WebTime', with or without an id argument.
				case "db_name": return "'WebTime'";
				default: return null;
			}
		}

		/// <summary>convert(type, x[, style]) and cast(x as type) become SQLite casts; object_id('T') the table's rowid.</summary>
		static string Conversion(Token function, List<Token> args)
		{
			if (function.Is("object_id"))
			{
				string name = Regex.Replace(args[0].Text.Trim('\''), @"[\[\]]", "");
				name = name.Substring(name.LastIndexOf('.') + 1);
				// The schema is dropped and only tables are looked up; any other name, or a table
				// that does not exist, gives null, whereas SQL Server's object_id also finds
				// views, procedures and other objects.
				return "(select rowid from sqlite_master where name = '" + name.Replace("'", "''") + "' and type = 'table')";
			}
			List<Token> type, value;
			if (function.Is("convert"))
			{
				int comma = TopLevel(args, ",");
				type = args.Take(comma).ToList();
				int styleComma = TopLevel(args.Skip(comma + 1).ToList(), ",");
				// The style argument is discarded, so no date or number formatting that a style
				// asks of SQL Server happens here.
				value = args.Skip(comma + 1).Take(styleComma < 0 ? int.MaxValue : styleComma).ToList();
			}
			else
			{
				int asIndex = args.FindLastIndex(t => t.Is("as"));
				value = args.Take(asIndex).ToList();
				type = args.Skip(asIndex + 1).ToList();
			}
			string inner = Rewrite(value);
			string affinity = Affinity(type[0].Name);
			return affinity == null ? "(" + inner + ")" : "cast(" + inner + " as " + affinity + ")";
		}

		static int TopLevel(List<Token> tokens, string punct)
		{
			int depth = 0;
			for (int i = 0; i < tokens.Count; i++)
			{
				if (tokens[i].Text == "(") depth++;
				if (tokens[i].Text == ")") depth--;
				if (depth == 0 && tokens[i].Text == punct) return i;
			}
			return -1;
		}

		/// <summary>SQLite storage class for a SQL Server type; null where the value stays as stored (dates, guids).</summary>
		public static string Affinity(string type)
		{
			switch (type.ToLowerInvariant())
			{
				case "int": case "bigint": case "smallint": case "tinyint": case "bit": return "integer";
				case "float": case "real": case "decimal": case "numeric": case "money": case "smallmoney": return "real";
				case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "sysname": return "text";
				case "varbinary": case "binary": case "image": return "blob";
				default: return null;
			}
		}

		public static bool IsText(string type)
		{
			return Affinity(type) == "text";
		}
	}
}
