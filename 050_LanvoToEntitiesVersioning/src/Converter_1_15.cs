/*
 * Defines two schema-step converters, and each one adds its SQL conversions in its constructor.
 * Every conversion supplies its statement through GetConversionText. Converter_1_15 recomputes
 * account-period opening balances and sets planned-interval expiry. Converter_1_16 copies the
 * account and membership keys from periods onto ledger rows.
 */
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
	public class Converter_1_15 : DbConverter
	{
		public Converter_1_15()
		{
			AddConversion(new AccountPeriodBalanceCorrection());
			AddConversion(new PlannedIntervalExpiryCorrection());
		}

		class AccountPeriodBalanceCorrection : DbConversion
		{
			protected override StringBuilder GetConversionText()
			{
				// Each period's balanceIn becomes the sum of ledger amounts for the same
				// membership and account booked strictly before its [from] time, and coalesce
				// turns an empty sum into 0.
				return
					new System.Text.StringBuilder("update TSAccountPeriod set balanceIn = " + System.Environment.NewLine
					+ "	(select coalesce(sum(l.amount), 0) " + System.Environment.NewLine
					+ "		from TSAccountLedger l" + System.Environment.NewLine
					+ "		left outer join TSAccountPeriod p on p.pk_accountPeriod = l.fk_accountPeriod" + System.Environment.NewLine
					+ "		where p.fk_resourceMembershipId = TSAccountPeriod.fk_resourceMembershipId" + System.Environment.NewLine
					+ "			and p.fk_account = TSAccountPeriod.fk_account" + System.Environment.NewLine
					+ "			and l.transactionTime < TSAccountPeriod.[from]);");
			}
		}

		class PlannedIntervalExpiryCorrection : DbUpgrader.DbConversion
		{
			protected override System.Text.StringBuilder GetConversionText()
			{
				return
					new System.Text.StringBuilder("update TSPlannedIntervalPeriod set expiresAt = [from];");
			}
		}
	}

	public class Converter_1_16 : DbConverter
	{
		public Converter_1_16()
		{
			AddConversion(new AccountLedgerAccountResourceConversion());
		}

		class AccountLedgerAccountResourceConversion : DbUpgrader.DbConversion
		{
			protected override System.Text.StringBuilder GetConversionText()
			{
				// Both keys come from the period that the ledger row points to, so a row whose
				// period is not found gets NULL in both.
				return
					new System.Text.StringBuilder("update TSAccountLedger set fk_account = (select p.fk_account from tsaccountperiod p where p.pk_accountperiod = fk_accountperiod), fk_resourceMembershipId = (select p.fk_resourceMembershipId from tsaccountperiod p where p.pk_accountperiod = fk_accountperiod);");
			}
		}
	}
}
