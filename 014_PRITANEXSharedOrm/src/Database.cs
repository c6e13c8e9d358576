/*
 * Defines the contract a storage provider fulfils for the ORM. The abstract members run
 * statements, return rows or a scalar and manage transactions. Most other members are virtual
 * no-ops or return null, and a provider overrides them when it supports them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRITANEX.Shared.Orm
{
	public abstract class Database
	{
		protected string connectionString;
		protected TextWriter debug;

		/// <summary>
		/// Each row is an object array with one element per selected value; DataContext converts
		/// the elements in place.
		/// </summary>
		public abstract IEnumerable<object[]> ExecuteRows(
			Statement statement,
			string commandText = null);

		public abstract object ExecuteScalar(
			Statement statement);

		public abstract void ExecuteNonQuery(
			Statement statement);

		public virtual void ExecuteNonQuery(
			IEnumerable<Statement> statements)
		{
			// Statements run one at a time in order; an exception from one stops the rest, and
			// statements already run are not undone here.
			foreach (Statement statement in statements)
			{
				ExecuteNonQuery(statement);
			}
		}

		public abstract IDisposable BeginTransaction();

		public abstract void Commit();

		public TextWriter Debug
		{
			get
			{
				return debug;
			}
			set
			{
				debug = value;
			}
		}

		public string ConnectionString
		{
			get
			{
				return connectionString;
			}
			set
			{
				connectionString = value;
			}
		}

		public virtual string GetServerVersion()
		{
			return null;
		}

		public virtual void SetMetadata(Stream metadataStream)
		{
		}

		public virtual void GetMetadata(Stream metadataStream)
		{
		}

		public virtual void Create()
		{
		}

		public virtual void Delete()
		{
		}

		public virtual void AuthorizeUser(string user)
		{
		}

		public virtual void Verify(bool ignoreVersionInformation)
		{
		}

		public virtual void Verify(bool ignoreVersionInformation, bool ignoreOptionalObject)
		{
		}

		public virtual void Upgrade(DbUpgrader.DbVersionsGrid dbVersionGrid)
		{
		}

		public virtual void SetDatabaseVersion(DbUpgrader.DbVersionsGrid dbVersionGrid)
		{
		}

		/// <summary>
		/// DataContext calls this two-argument overload before running a query; the default does
		/// nothing.
		/// </summary>
		public virtual void BatchPrepareRows(Statement statement, string commandText = null)
		{
		}
		public virtual void BatchPrepareRows(Statement statement)
		{
		}

		public virtual void BatchPrepareScalar(
			Statement statement)
		{
		}

		public virtual void BatchPrepareNonQuery(
			Statement statement)
		{
		}

		public abstract bool IsInTransaction { get; }

		public virtual IDisposable BeginBatch()
		{
			// The default is null; a using statement accepts a null resource, so callers need not
			// check for it.
			return null;
		}
	}
}
