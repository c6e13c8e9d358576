/*
 * Exposes account-group create, delete and update operations, each run as one unit. Each opens a
 * query context for the organization and view period inside a database transaction, makes the
 * resource call, then commits the query context before the database.
 */
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif;
using LanvoTo.Transformations;
using PRITANEX.Logger;
using LanvoTo.Contracts;
using System.Windows.Forms;
using Resource = LanvoTo.WebTime.Bocif.Resource;

namespace LanvoTo.WebTime.Bocif
{
    public partial class AccountGroupService : BocifService, IAccountGroupService
    {  
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";
        public AccountGroupService() : base(ServiceUri)
        {
        }

        public AccountGroup CreateAccountGroup(OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period)
        {
            // The using blocks dispose in reverse order, so an exception from the resource call
            // leaves the method before either Commit is reached.
            using (QueryContext.Create(this, oid, period, "IAccountService.CreateAccountGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                var id = Resource.AccountGroup.Create(accountGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();

                // The returned group carries only the new identifier; no other field of the input
                // is copied back.
                return new AccountGroup { Id = id.ToIdentifierArray() };
            }
        }

        public void DeleteAccountGroup(OrganizationIdentifier oid, Identifier accountGroupId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IAccountGroupService.DeleteAccountGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // Delete needs only an Id, so a bare group wrapping the single identifier is
                // built.
                var accountGroup = new AccountGroup { Id = new[] { accountGroupId } };
                Resource.AccountGroup.Delete(accountGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void UpdateAccountGroupByName(OrganizationIdentifier oid, string name, AccountGroup accountGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IAccountGroupService.UpdateAccountGroupByName"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                AccountGroup identifier = null;

                // A null or empty name leaves identifier null, and that null is passed on to
                // Update as the lookup key.
                if (!string.IsNullOrEmpty(name))
                {
                    identifier = new AccountGroup { Name = name };
                }

                Resource.AccountGroup.Update(identifier, accountGroup);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
