using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif;
using Line = LanvoTo.Contracts.Attestation.Line;
using Day = LanvoTo.Contracts.Attestation.Day;
using LanvoTo.Transformations;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm.Runtime;
using PRITANEX.Shared.Orm.Sql;
using Report = LanvoTo.WebTime.Report;
using LanvoTo.Entities.Helpers.WorkTimeReduction;
using LanvoTo.Entities.Helpers;
using LanvoTo.Entities.OnCall;
using LanvoTo.Entities.Misc;
using LanvoTo.Entities.Bas;
using LanvoTo.Entities.Import;
using LanvoTo.Entities.Resources.Json;
using OrganizationUnit = LanvoTo.Entities.OrganizationUnit;
using LanvoTo.Contracts;
using PRITANEX.Shared.Orm.Sql.Postgre;
using System.Windows.Forms;
using LanvoTo.Component.DataTypes.Parameter;
using Resource = LanvoTo.Bocif.Resource;

namespace LanvoTo.WebTime.Bocif
{
    public partial class AccountGroupService : BocifService, IAccountGroupService
    {  
        /// <summary>
        /// The resource name inside this URI must stay stable, because clients locate the service
        /// by it.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";
        public AccountGroupService() : base(ServiceUri)
        {
        }

        /// <summary>
        /// Creates the group in one database transaction and returns only its new identifier; other
        /// fields of the input are not sent back.
        /// </summary>
        public AccountGroup CreateAccountGroup(OrganizationIdentifier oid, AccountGroup accountGroup, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IAccountService.CreateAccountGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                var id = Resource.AccountGroup.Create(accountGroup);
                // The query context is committed before the database transaction, so its pending
                // changes land in the still-open transaction; if either step throws, disposing the
                // transaction scope leaves nothing committed.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();

                return new AccountGroup { Id = id.ToIdentifierArray() };
            }
        }

        public void DeleteAccountGroup(OrganizationIdentifier oid, Identifier accountGroupId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IAccountGroupService.DeleteAccountGroup"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                // The delete target is described by its identifier alone.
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
                // A null or empty name leaves this null, so which group gets updated is then
                // decided inside Resource.AccountGroup.Update.
                AccountGroup identifier = null;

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
