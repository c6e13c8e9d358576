/*
 * Inserts a reserved account domain and points every account group at it, with both statements
 * sharing the domain name through one constant.
 */
using System;
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
		public class Converter_1_23 : DbConverter
	{
        private const string WebTimeTimeAccountsDomain = "ReservedAccountDomain - WebtimeTimeAccounts";
		public Converter_1_23()
		{
			AddConversion(new AddWebTimeTimeAccountDamain());
			AddConversion(new SetAccountDomainForAccountGroup());
		}
		class AddWebTimeTimeAccountDamain : DbUpgrader.DbConversion
		{
			protected override StringBuilder GetConversionText()
			{
				return
					new System.Text.StringBuilder(String.Format("insert into TSAccountDomain ([rowVersion], name) values (0, '{0}')", WebTimeTimeAccountsDomain));
			}
		}
		class SetAccountDomainForAccountGroup : DbUpgrader.DbConversion
		{
			protected override StringBuilder GetConversionText()
			{
				// The subquery finds the domain by name, so it needs the inserted row: no match
				// yields NULL, and more than one match makes the update fail.
				return
					new System.Text.StringBuilder(String.Format("update TSAccountGroup set fk_accountDomain = (select p.pk from TSAccountDomain p where p.name = '{0}');", WebTimeTimeAccountsDomain));
			}
		}
	}
	}
