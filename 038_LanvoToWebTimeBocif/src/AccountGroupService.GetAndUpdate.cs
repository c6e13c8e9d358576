/*
 * Reads account groups by identifier and updates one account group, each call inside a query
 * context that is opened for the organization, the view period and the operation name.
 */
using LanvoTo.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Reading and changing account groups (the rest of the service).
    /// </summary>
    public partial class AccountGroupService
    {
        public AccountGroup[] GetAccountGroups(OrganizationIdentifier oid, Identifier[] accountGroupIds, ViewPeriod period)
        {
            // The read runs inside a database batch and has no transaction, because it changes
            // nothing.
            using (QueryContext.Create(this, oid, period, "IAccountGroupService.GetAccountGroups"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                return ServiceResourceCalls.GetByIdentifiers<AccountGroup>(Resource.AccountGroup, accountGroupIds, null);
            }
        }

        public void UpdateAccountGroup(OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IAccountGroupService.UpdateAccountGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The query context commits before the database transaction. If Update throws,
                // both commits are skipped.
                Resource.AccountGroup.Update(accountGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
