/*
 * Sets the cost-centre flag on employment OIDs that have a non-primary resource membership, using
 * one update.
 */
using System;
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
    /// <summary>
    /// Convert region (domain) from validate on non-primary to isCostCentreEnabled
    /// according to the lookup-table TSResourceMembershipOID. 
    /// </summary>
    public class Converter_1_55 : DbConverter
    {
        public Converter_1_55()
        {
            //-- Conversion list (in chronological order)
            AddConversion(new AlterEmploymentCostCentreFunction());
        }

        #region Internal Conversions (Classes)

        private class AlterEmploymentCostCentreFunction : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                // A TSEmploymentOID row gets 1 when the TSResourceMembershipOID lookup links it to
                // at least one membership with IsPrimary = 0. Several such memberships simply set
                // 1 repeatedly, and rows with no match keep their current value rather than being
                // reset to 0.
                return
                    new StringBuilder(
						@"UPDATE TSEmploymentOID SET isCostCentreEnabled = 1
                            FROM TSEmploymentOID s 
                            INNER JOIN TSResourceMembershipOID lu ON s.oid_EmploymentId = lu.fk_oid_EmploymentId
                            INNER JOIN TSResourceMembership r ON lu.oid_ResourceMembershipId = r.fk_oid_ResourceMembershipId
                            WHERE r.IsPrimary = 0;");
            }
        }
        #endregion
    }
}
