namespace LanvoTo.WebTime.ViewModels
{
	using System.Collections.Generic;
	using System;

	/// <summary>
	/// Describes something which can give us a list of account transactions.
	/// </summary>
	public interface IAccountTransactionSource
	{
		/// <summary>
		/// This method must call the callback function when ready. The collection of transactions
		/// supplied may be null.
		/// </summary>
		/// <param name="onResults">
		/// The method to call when the transactions are ready
		/// </param>
		void GetTransactions(Action<IEnumerable<CorrectionAccountTransactionViewModel>> onResults);
	}
}
