using System.Text;

using DatabaseAdministrator;

namespace DbUpgrader
{
	/// <summary>
	/// Utility for accomplishing conversion actions on a database.
	/// This supplies support for converting databases to new 
	/// metadata formats during an upgrade install.
	/// </summary>
	public abstract class DbConversion
	{
		/// <summary>
		/// Assemble the entire text of the Conversion work to be done
		/// </summary>
		/// <returns></returns>
		protected abstract StringBuilder GetConversionText();

		/// <summary>
		/// Invoke the actions necessary to complete the conversion steps.
		/// This implementation merely invokes the GetConversionText() 
		/// virtual methd and passes the resulting command to provider,
		/// which in turn will be used to construct a compound SQL statement.
		/// </summary>
		/// <param name="provider"></param>
		/// <returns>All the applicable native SQL register activity generated during processing</returns>
		public virtual StringBuilder ProcessAllConversionSteps(DbProviderSpecifics provider)
		{
			// The whole conversion text is sent as one command, so a failure in any part stops the
			// rest; the same text is returned so callers can log what ran.
			StringBuilder sb = new StringBuilder();

			sb.Append(GetConversionText());
			// Any result value is discarded; only the submitted SQL is kept for the log.
			provider.ExecuteSQLScalarCommand(sb.ToString());

			return sb;
		}
	}
}
