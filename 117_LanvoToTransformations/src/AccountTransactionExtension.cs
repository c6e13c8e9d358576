using System;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Transformations
{
    /// <summary>
    /// Each method handles only time and unit transactions; any other subclass throws
    /// InvalidOperationException.
    /// </summary>
    public static class AccountTransactionExtension
    {
        /// <summary>
        /// Gets the accountId from a time or unit accountTransaction as an NULLABLE int
        /// </summary>
        /// <returns>the Account ID as an Nullable int.</returns>
        public static int? AccountId( this AccountTransaction accountTransaction )
        {
            if (accountTransaction is TimeAccountTransaction)
            {
                var timeTransaction = accountTransaction as TimeAccountTransaction;
                // Time and unit transactions carry separate Account types, so each is cast before
                // reading the id.
                return IdentifierTransformations.ToInternalId( timeTransaction.Account.Id );
            }
            if (accountTransaction is UnitAccountTransaction)
            {
                var unitTransaction = accountTransaction as UnitAccountTransaction;
                return IdentifierTransformations.ToInternalId( unitTransaction.Account.Id );
            }
            throw new InvalidOperationException( "Unknown transaction type." );
        }

        /// <summary>
        /// Gets the timespan of a timeAccountTransaction
        /// </summary>
        /// <returns>The amount as a timespan. If the accounttransaction is not a timeaccounttransaction it will throw an invalidoperationexception</returns>
        public static TimeSpan AmountTS( this AccountTransaction accountTransaction )
        {
            // Unit transactions have no time amount, so they throw here instead of returning zero.
            if (accountTransaction is TimeAccountTransaction)
            {
                var timeTransaction = accountTransaction as TimeAccountTransaction;
                return timeTransaction.AmountTS;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Gets the standard accounttype as an enum value of the given time or unit accountTransaction.
        /// </summary>
        /// <returns>The StandardAccountType. None if no standardtype is specified. Exception of wrong transaction type</returns>
        public static StandardAccountType StandardType( this AccountTransaction accountTransaction )
        {
            if (accountTransaction is TimeAccountTransaction)
            {
                var timeTransaction = accountTransaction as TimeAccountTransaction;
                // An unspecified StandardType is reported as Unknown
                // (no standard type).
                if (timeTransaction.Account.StandardTypeSpecified)
                    return timeTransaction.Account.StandardType;
                return StandardAccountType.Unknown;
            }
            if (accountTransaction is UnitAccountTransaction)
            {
                var unitTransaction = accountTransaction as UnitAccountTransaction;
                if (unitTransaction.Account.StandardTypeSpecified)
                    return unitTransaction.Account.StandardType;
                return StandardAccountType.Unknown;
            }
            throw new InvalidOperationException( "Unknown AccountTransaction type." );
        }

        /// <summary>
        /// Gets the last time for an account
        /// If it is a time account it returns the transactiontime + the value.
        /// If it is a unit account it returns the transactiontime
        /// </summary>
        public static TimeSpan AccountLastTime( this AccountTransaction accountTransaction )
        {
            if (accountTransaction is TimeAccountTransaction)
            {
                var timeTransaction = accountTransaction as TimeAccountTransaction;
                // Only the time of day is used, so the date part of TransactionTime is dropped.
                var todStart = timeTransaction.TransactionTime.TimeOfDay;
                // Duration() makes negative amounts count forward too; e.g. 08:00 with -01:30
                // gives 09:30. The sum may pass 24 hours.
                return todStart.Add( AmountTS( timeTransaction ).Duration() );
            }
            if (accountTransaction is UnitAccountTransaction)
            {
                var unitTransaction = accountTransaction as UnitAccountTransaction;
                return unitTransaction.TransactionTime.TimeOfDay;
            }
            throw new InvalidOperationException( "Unknown AccountTransaction type." );
        }

        /// <summary>
        /// Checks if the value is 0
        /// </summary>
        /// <returns>True if zero, false if not</returns>
        public static bool IsZero( this AccountTransaction accountTransaction )
        {
            if (accountTransaction is TimeAccountTransaction)
            {
                var timeTransaction = accountTransaction as TimeAccountTransaction;
                // Equivalent to comparing with TimeSpan.Zero; a tick-sized amount counts as
                // non-zero.
                return (timeTransaction.AmountTS.CompareTo( TimeSpan.Zero ) == 0);
            }
            if (accountTransaction is UnitAccountTransaction)
            {
                var unitTransaction = accountTransaction as UnitAccountTransaction;
                // Unit amounts are compared exactly to zero.
                return (unitTransaction.Amount == 0);
            }
            throw new InvalidOperationException( "Unknown AccountTransaction type." );
        }

    }
}
