using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using PRITANEX.License;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Data.Linq;
using System.Windows.Forms;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Class that implements servers-side pyrroll system service methods.
    /// </summary>
    public class PayrollService : BocifService, IPayrollService
    {
        /// <summary>
        /// Short class name and service uri.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IPayrollService";

        /// <summary>
        /// Constructor
        /// Creates a ServiceUri.
        /// </summary>
        public PayrollService()
            : base(ServiceUri)
        {
        }

        /// <summary>
        /// Creates payroll system from bocif argument.
        /// </summary>
        /// <param name="oid">The organization identifier.</param>
        /// <param name="payrollSystem">PayrollSystem object containing PayrollSystem to create.</param>
        /// <param name="period">The view period.</param>
        /// <returns>A new PayrollSystem.</returns>
        public PayrollSystem CreatePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period)
        {
            // The context is created without its own transaction; the inner using opens one
            // directly on the data context and is disposed before the context.
            using (QueryContext.Create(this, oid, period, "IPayrollService.CreatePayrollSystem"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                int id = Resource.PayrollSystem.Create(payrollSystem);

                // Runs pre-commit and post-commit actions; with no context-owned transaction it
                // commits nothing, so post-commit actions run before the database commit on the
                // next line.
                QueryContext.Commit();
                // This is the commit that persists the create; skipping it leaves the transaction
                // to be disposed uncommitted.
                QueryContext.Entities.Database.Commit();
                // Only the new identifier is returned, not the stored data.
                return new PayrollSystem() { Id = id.ToIdentifierArray() };
            }
        }


        /// <summary>
        /// Gets a list of all payroll systems of any kind, since a client may miss that it
        /// is interested in an account it doesn't know about. If you want the same for employees
        /// or evaluatingschedules, you might as well do that in separately, as it would always
        /// mean transfering a whole lot of data to find a particular record.
        /// </summary>
        /// <param name="oid">The organization identifier.</param>
        /// <param name="payrollSystemIds">An array of record ids.</param>
        /// <param name="period">The records santization period.</param>
        /// <returns>The payroll system list.</returns>
        public PayrollSystem[] GetPayrollSystems(OrganizationIdentifier oid, Identifier[] payrollSystemIds, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPayrollService.GetPayrollSystems"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                     List<PayrollSystem> foundPayrollSystems = new List<PayrollSystem>();
                // A null id array returns every payroll system with its account codes and
                // accounts.
                if (payrollSystemIds == null)
                {
                    QueryContext.ViewFilter.Root
                        .AddNext(Resource.PayrollSystem)
                        .AddNext(Resource.PayrollAccountCode)
                        .AddNext(Resource.Account);
                    return QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.PayrollSystem, PayrollSystem, NameIdResourceFilter>(Resource.PayrollSystem).GetResourceArray();
                }
                else
                {
                    foreach (Identifier id in payrollSystemIds)
                    {

                        // Each id gets a fresh filter so conditions are not chained across
                        // ids.
                        QueryContext.ViewFilter.Clear();
                        QueryContext.ViewFilter.Root
                            .AddNext(Resource.PayrollSystem, f => f.Id == (object)id.ToInternalId())
                            .AddNext(Resource.PayrollAccountCode)
                            .AddNext(Resource.Account);

                        foundPayrollSystems.AddRange(QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.PayrollSystem, PayrollSystem, NameIdResourceFilter>(Resource.PayrollSystem).GetResources());
                    }

                    return foundPayrollSystems.ToArray();
                }
            }
        }

        /// <summary>
        /// Updates the payroll system.
        /// </summary>
        /// <param name="oid">The organization identifier.</param>
        /// <param name="payrollSystem">A PayrollSystem containing the information to update.</param>
        /// <param name="period">The view period to work with.</param>
        public void UpdatePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPayrollService.UpdatePayrollSystem"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {

                try
                {
                    // Pre-commit actions queued by the update run inside the open transaction
                    // through QueryContext.Commit below.
                    Resource.PayrollSystem.Update(payrollSystem);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes the specified payroll system.
        /// </summary>
        /// <param name="oid">The organization identifier.</param>
        /// <param name="payrollSystem">A PayrollSystem object containing the payroll system to delete.</param>
        /// <param name="period">The view period.</param>
        public void DeletePayrollSystem(OrganizationIdentifier oid, PayrollSystem payrollSystem, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IPayrollService.DeletePayrollSystem"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {

                try
                {
                    // The delete and its queued actions become permanent only after the explicit
                    // database commit below.
                    Resource.PayrollSystem.Delete(payrollSystem);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
