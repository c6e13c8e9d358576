/*
 * Turns the account transactions of resource memberships into view models. The static factories
 * walk each resource's workdays, their workday intervals and each interval's account transactions,
 * and hand every transaction to Create. Create picks the unit or the time subclass. The base class
 * keeps the account, the period and a resource id, and derives the period dates from that period.
 * Subclasses supply the transaction time and the project name. The factories return deferred LINQ
 * queries, so the hierarchy is read only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public abstract class CorrectionAccountTransactionViewModel : ViewModel
    {
        private Account account;
        private AccountPeriod period;
        private ResourceMembership resource;
        /// <summary>
        /// Holds -1 when the view model was built without a resource.
        /// </summary>
        private int resourceId;

        public static IEnumerable<CorrectionAccountTransactionViewModel> FromEmployment( Employment employment, ViewModel parent, bool onlyProject )
        {
            return FromResources( employment.ResourceMemberships, parent, onlyProject );
        }

        public static IEnumerable<CorrectionAccountTransactionViewModel> FromResources( IEnumerable<ResourceMembership> resources, ViewModel parent, bool onlyProject )
        {
            // With onlyProject set, only transactions that carry an Activity are kept. Both
            // branches are deferred, so the resource data is read on enumeration, not here.
            if ( onlyProject )
                return resources.EmptyIfNull().SelectMany( r =>
                                from w in r.Workdays
                                from wi in w.WorkdayIntervals
                                from at in wi.AccountTransactions
                                where at.Activity != null // only project transactions
                                select Create( parent, r, at )
                            );
            else
                return resources.EmptyIfNull().SelectMany( r =>
                                from w in r.Workdays
                                from wi in w.WorkdayIntervals
                                from at in wi.AccountTransactions
                                select Create( parent, r, at )
                            );

        }

        /// <summary>
        /// Unlike FromResources, this applies no project filter and does not go through
        /// EmptyIfNull.
        /// </summary>
        public static IEnumerable<CorrectionAccountTransactionViewModel> FromResource( ResourceMembership resource, ViewModel parent )
        {
            return from w in resource.Workdays
                   from wi in w.WorkdayIntervals
                   from t in wi.AccountTransactions
                   select Create( parent, resource, t );
        }

        public static CorrectionAccountTransactionViewModel Create( ViewModel parent, ResourceMembership resource, AccountTransaction transaction )
        {
            // Every transaction that is not a UnitAccountTransaction is cast to
            // TimeAccountTransaction. A type that is neither makes the cast throw
            // InvalidCastException.
            if ( transaction is UnitAccountTransaction )
                return new CorrectionUnitAccountTransactionViewModel( parent, resource, (UnitAccountTransaction)transaction, transaction.Activity != null ); // isProjectUnitTransaction
            else
                return new CorrectionTimeAccountTransactionViewModel( parent, resource, (TimeAccountTransaction)transaction );
        }

        protected CorrectionAccountTransactionViewModel( ViewModel parent, ResourceMembership resource, Account account, AccountPeriod period )
            : base( parent )
        {
            this.account = account;
            this.period = period;
            this.resource = resource;

            // A null resource gives -1; otherwise the resource's id is converted to an int.
            this.resourceId = resource == null ? -1 : resource.Id.ToInternalInt().Value;
        }

        public Account Account
        {
            get { return account; }
        }

        public abstract string ProjectAccountFullName
        {
            get;
        }

        public abstract DateTime TransactionTime
        {
            get;
        }

        public DateTime PeriodStart
        {
            get { return period.Start; }
        }

        public DateTime? PeriodEnd
        {
            get
            {
                // When the period has no specified end, callers get null rather than End's value.
                if ( period.EndSpecified )
                    return period.End;
                else
                    return null;
            }
        }

        public int ResourceId
        {
            get { return resourceId; }
        }

        /// <summary>
        /// Recurses up ParentActivity until it reaches a project or null, and adds "-" and the name
        /// on the way back. For project P containing activity A, which contains B, calling it with
        /// B returns "-A-B". A project or a null activity returns "".
        /// </summary>
        protected string GetProjectTreeStartingAtLastLevel( Activity activity )
        {
            if ( activity != null && !activity.IsProject )
            {
                return GetProjectTreeStartingAtLastLevel( activity.ParentActivity ) + "-" + activity.Name;
            }
            else
            {
                return "";
            }
        }

    }
}
