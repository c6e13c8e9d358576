/*
 * Keeps running per-account balances for one employment through a calculation period, fed with
 * transactions and balance queries in time order. The constructor reads every account's unit or
 * time kind and sums the ledger before the period start. AddTransaction and GetBalance both call
 * HandleAttestedDays first; when a call reaches a later day, it clears the per-day counts and, if
 * the day just left was attested, adds the ledger sums for the skipped span. Amounts on attested
 * days go into dayBalances instead of the running balance, and GetBalance returns both added
 * together. Time accounts hold seconds and unit accounts hold units.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public class AccountBalanceProvider : IAccountBalanceProvider
	{
		#region Inner classes

		/// <summary>
		/// Running total for one account; ValidAt is the latest time already included in Amount.
		/// </summary>
		public class Balance
		{
			public long Amount { get; set; }
			public DateTime ValidAt { get; set; }
			public int AccountId { get; set; }
			public bool IsUnit { get; set; }
		}

		#endregion

		private int employmentId;
		private ViewPeriod calculationPeriod;
		private Dictionary<int, Balance> balances;
		/// <summary>
		/// Holds every account id, so any account id used later must be present here or the lookup
		/// throws.
		/// </summary>
		private Dictionary<int, bool> isUnitIndex;
		//Key = date, Value = locked
		private Dictionary<DateTime, bool> attestedDays;
		//Only used for temporary calculations within the current day
		//Key = AccountId, Value = current day count
		private Dictionary<int, long> dayBalances;

		/// <summary>
		/// Day currently being accumulated; it starts at the period start and later holds only
		/// midnights.
		/// </summary>
		private DateTime lastAction;

		public AccountBalanceProvider(int employmentId, ViewPeriod calculationPeriod, Dictionary<DateTime, bool> attestedDays)
		{
			this.employmentId = employmentId;
			this.calculationPeriod = calculationPeriod;
			this.attestedDays = attestedDays;

			this.lastAction = calculationPeriod.Start;
			LoadBalancesAt(calculationPeriod.Start);

			dayBalances = new Dictionary<int, long>();
		}

		private void LoadBalancesAt(DateTime time)
		{
			// Built before the balances, because the balance projection reads this index.
			isUnitIndex = QueryContext.Entities.Account.Load(
				v => v.Id | v.Unit,
				null,
				null,
				null,
				null,
				(object[] data) => { return data; }
				).IndexDistinct(
					(object[] d) => { return (int)d[0]; },
					(object[] d) => { return ((AccountUnit)d[1]) == AccountUnit.Unit; });

			// Ledger sums per account for this employment, strictly before the given time.
			balances = QueryContext.Entities.AccountLedger.Load(
				v => v.Amount.Sum() | v.AccountId,
				v => v.TransactionTime < time & v.ResourceMembershipOrNull.Oid_EmploymentId == employmentId,
				null,
				null,
				g => g.AccountId,
				(object[] data) => {
					return new Balance()
					{
						Amount = (int)data[0],
						AccountId = (int)data[1],
						IsUnit = isUnitIndex[(int)data[1]],
						ValidAt = time
					};
				}
			).IndexDistinct(
				d => { return d.AccountId; });
		}

		private void HandleAttestedDays(int accountId, DateTime date)
		{
			if (date.Date > lastAction.Date)
			{
				//We crossed over to at least a new day

				//Was the previous day locked?
				if (attestedDays[lastAction.Date])
				{
					//Well, we need to calculate what should be the balance for
					//These days we just skipped over
					var dateFrom = lastAction;
					var dateTo = date.Date;
					// Example: lastAction on the 3rd and date at 10:00 on the 5th sums the ledger
					// in [3rd, 5th 00:00). This replaces the cleared day counts of the 3rd and
					// covers the skipped 4th.
					var changedBalances = QueryContext.Entities.AccountLedger.Load(
				v => v.Amount.Sum() | v.AccountId,
				v => v.TransactionTime < dateTo & v.TransactionTime >= dateFrom & v.ResourceMembershipOrNull.Oid_EmploymentId == employmentId,
				null,
				null,
				g => g.AccountId,
				(object[] data) => {
					return new Balance()
					{
						Amount = (int)data[0],
						AccountId = (int)data[1],
						IsUnit = isUnitIndex[(int)data[1]],
						ValidAt = lastAction.Date.AddDays(1)
					};
				}
			).IndexDistinct(
				d => { return d.AccountId; });

					foreach (var balance in changedBalances.Values)
					{
						var newBalance = EnsureBalanceAt(balance.AccountId);
						newBalance.Amount += balance.Amount;
						newBalance.ValidAt = date;
					}
				}

				// Moves to midnight of the new day, and clears the day counts so they don't carry
				// into it.
				lastAction = date.Date;
				dayBalances.Clear();
			}
		}

		/// <summary>
		/// A date missing from attestedDays counts as not attested here.
		/// </summary>
		public bool IsAttestedDay(DateTime date)
		{
			if (attestedDays.ContainsKey(date.Date) && attestedDays[date.Date]) return true;

			return false;
		}

		public void AddTransaction(LanvoTo.Contracts.AccountTransaction transaction)
		{
			//Alright, first off, check if we are shifting attested date
			//Because if we are, we need to update the running amount
			//The check is done inside the method
			HandleAttestedDays(transaction.AccountId, transaction.Time);

			// An account with no earlier ledger rows starts at zero.
			var balance = EnsureBalanceAt(transaction.AccountId);

			if (balance.IsUnit)
			{
				if (transaction.UnitAmount == null)
					throw new ArgumentException("No unit amount provided for unit account.");

				//Attested days are counted separately, otherwise add to the running balance
				if (attestedDays[transaction.Time.Date])
				{
					if (!dayBalances.ContainsKey(transaction.AccountId))
					{
						dayBalances.Add(transaction.AccountId, (long)transaction.UnitAmount);
					}
					else
					{
						dayBalances[transaction.AccountId] += (long)transaction.UnitAmount;
					}
				}
				else
					balance.Amount += (long)transaction.UnitAmount;
			}
			else
			{
				if (transaction.TimeAmount == null)
					throw new ArgumentException("No time amount provided for time account.");

				//Attested days are counted separately, otherwise add to the running balance
				if (attestedDays[transaction.Time.Date])
				{
					if (!dayBalances.ContainsKey(transaction.AccountId))
					{
						// The cast drops fractions of a second.
						dayBalances.Add(transaction.AccountId, (long)transaction.TimeAmount.Value.TotalSeconds);
					}
					else
					{
						dayBalances[transaction.AccountId] += (long)transaction.TimeAmount.Value.TotalSeconds;
					}
				}
				else
					balance.Amount += (long)transaction.TimeAmount.Value.TotalSeconds;
			}

			// ValidAt only moves forward.
			if (transaction.Time > balance.ValidAt)
			{
				balance.ValidAt = transaction.Time;
			}		
		}

		public LanvoTo.Contracts.AccountBalance GetBalance(int resourceMembershipId, int accountId, DateTime date)
		{
			//Alright, first off, check if we are shifting attested date
			HandleAttestedDays(accountId, date);

			var balance = EnsureBalanceAt(accountId);

			// Callers must query in non-decreasing time order.
			if (balance.ValidAt > date)
				throw new NotSupportedException("Account balance has been accumulated up to a time beyond the time queried for.");

			long daycount = 0;
			if (dayBalances.ContainsKey(accountId))
			{
				daycount = dayBalances[accountId];
			}

			// Exactly one of the two amounts is set. Example: Amount 3600 plus a day count of 1800
			// gives a TimeAmount of 1h30m.
			var res = new LanvoTo.Contracts.AccountBalance() {
				AccountId = accountId,
				ResourceMembershipId = resourceMembershipId,
				TimeAmount = balance.IsUnit ? default(TimeSpan?) : TimeSpan.FromSeconds(balance.Amount + daycount),
				UnitAmount = balance.IsUnit ? new int?((int)(balance.Amount + daycount)) : default(int?)
			};

			return res;
		}

		private Balance EnsureBalanceAt(int accountId)
		{
			Balance balance;
			// A new balance gets ValidAt MinValue, so the time check in GetBalance passes for any
			// date.
			if (!balances.TryGetValue(accountId, out balance))
				balances[accountId] = balance = new Balance()
				{
					ValidAt = DateTime.MinValue,
					AccountId = accountId,
					IsUnit = isUnitIndex[accountId],
					Amount = 0
				};

			return balance;
		}
	}
}
