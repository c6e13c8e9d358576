using System;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Reports changes, and provides account balance and attest day status.
	/// </summary>
	public interface IAccountBalanceProvider {
		/// <summary>
		/// Reports changes which need accounting for.
		/// </summary>
		void AddTransaction( LanvoTo.Contracts.AccountTransaction transaction );

		/// <summary>
		/// Returns the balance for the given resource membership and account, at the given date.
		/// </summary>
		LanvoTo.Contracts.AccountBalance GetBalance( Int32 resourceMembershipId, Int32 accountId, DateTime date );

		/// <summary>
		/// Returns true if the given date is attested.
		/// </summary>
		bool IsAttestedDay( DateTime date );
	}
}
