/****************************************************************
 * RegistrationReasonSelectorModel.cs
 * Created 26-11-2012
 ***************************************************************/
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRITANEX.Collections;
using System.Threading;
using System.Windows.Data;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Lists the registration reasons on an employee's first employment contract. Refresh builds an
    /// identifier from EmployeeId, fetches the employee together with its nested reason groups, and
    /// OnRefreshComplete fills Reasons. The source type decides which reason usage is kept.
    /// ReasonsLoaded is raised once the list is filled.
    /// </summary>
    public class RegistrationReasonSelectorModel : ViewModel
    {
        #region Fields

        private ObservableCollection<RegistrationReasonSelectorModelItem> items;

        private ListCollectionView view;

        /// <summary>
        /// ViewPeriod and EmployeeId are only read by Refresh, so changing them has no effect until
        /// Refresh is called again.
        /// </summary>
        private ViewPeriod viewPeriod;

        private Int32? employeeId;

        /// <summary>
        /// Backing delegate for ReasonsLoaded; it is null when there are no subscribers.
        /// </summary>
        private EventHandler reasonsLoaded;

        /// <summary>
        /// Chooses the usage filter in OnRefreshComplete: In for Period, Query and Transaction, Out
        /// for every other value.
        /// </summary>
        private RegistrationSourceType sourceType;

        #endregion

        #region Life and death

        public RegistrationReasonSelectorModel(ViewModel parent)
            : base(parent)
        {
            items = new ObservableCollection<RegistrationReasonSelectorModelItem>();
            view = (ListCollectionView)CollectionViewSource.GetDefaultView(items);
            // With None the default branch applies, so only Out and Both reasons are listed.
            sourceType = RegistrationSourceType.None;
        }

        public RegistrationReasonSelectorModel(ViewModel parent, RegistrationSourceType sourceType)
            : base(parent)
        {
            items = new ObservableCollection<RegistrationReasonSelectorModelItem>();
            view = (ListCollectionView)CollectionViewSource.GetDefaultView(items);
            this.sourceType = sourceType;
        }

        #endregion

        #region Interface

        public Int32? EmployeeId
        {
            get
            {
                return employeeId;
            }

            set
            {
                employeeId = value;

                RaisePropertyChangedEvent("EmployeeId");
            }
        }

        public ViewPeriod ViewPeriod
        {
            get
            {
                return viewPeriod;
            }

            set
            {
                viewPeriod = value;

                RaisePropertyChangedEvent("ViewPeriod");
            }
        }

        public void Refresh()
        {
            // With no id the request asks for the current employee, and a placeholder object fills
            // Item. With an id it asks by employee number, using the converted id.
            EmployeeIdentifier identifier = employeeId.HasValue ?
                new EmployeeIdentifier
                {
                    ItemElementName = EmployeeIdentifierType.EmployeeNumber,
                    Item = employeeId.ToIdentifier()
                } :
                new EmployeeIdentifier
                {
                    ItemElementName = EmployeeIdentifierType.CurrentEmployee,
                    Item = new object()
                };

            items.Clear();

            // The include path asks for the contract's reason groups and their reasons in the same
            // call. Only the first returned employee is used, and it is null if none came back.
            DoAsyncWork(
                () => BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(
                    OrganizationIdentifier.Default,
                    new EmployeeIdentifier[] { identifier },
                    viewPeriod,
                    "employment/contract/contractreason/registrationreasongroup/registrationreason"),
                (e) => OnRefreshComplete(e.FirstOrDefault()));
        }

        private void OnRefreshComplete(Employee employee)
        {
            // If any link from employee to contract reasons is missing, the list stays empty from
            // the Clear in Refresh and ReasonsLoaded is not raised.
            if (employee != null && employee.Employments != null && employee.Employments.Any() &&
                employee.Employments.First().Contract != null &&
                employee.Employments.First().Contract.RegistrationReasons != null)
            {
                // After the current employee is loaded, the resolved id is stored in the field
                // directly, so no property change is raised. Later Refresh calls then ask by
                // number for that same employee.
                if (!employeeId.HasValue) employeeId = employee.Id.ToInternalInt();

                // The entry with a null group and reason always comes first and stands for "no
                // reason". It is added even when no reasons pass the filters.
                items.Add(new RegistrationReasonSelectorModelItem(this, null, null));

                // Contract reasons without a group are left out; the loops below read this list.
                List<ContractReasonGroup> contractReasonGroups =
                    employee.Employments.FirstOrDefault().Contract.RegistrationReasons
                    .Where(t => t.ReasonGroup != null)
                    .ToList();

                // Example: group A has Position 1 with reasons R1 (Position 1, Out) and R2
                // (Position 2, In); group B has Position 2 with R3 (Position 1, Both). For Period
                // the list is the empty entry, R2, R3; for Order it is the empty entry, R1, R3.
                switch (sourceType)
                {
                    case RegistrationSourceType.Period:
                    case RegistrationSourceType.Query:
                    case RegistrationSourceType.Transaction:

                        if (contractReasonGroups.Count > 0)
                        {
                            // Groups are sorted by their contract position and the reasons inside
                            // each group by their own position, so group order comes before reason
                            // order. Only groups with the Registration function pass.
                            foreach (RegistrationReasonSelectorModelItem rrsmItem in contractReasonGroups
                                .OrderBy(r => r.Position)
                                .SelectMany(g => g.ReasonGroup.Reason.EmptyIfNull().OrderBy(r => r.Position).Select(r => new
                                    {
                                        Group = g.ReasonGroup,
                                        Reason = r
                                    }))
                                .Where(rg => rg.Group.Function == RegistrationReasonGroupFunction.Registration &&
                                    (rg.Reason.Usage == RegistrationUsage.Both || rg.Reason.Usage == RegistrationUsage.In))
                                .Select(rg => new RegistrationReasonSelectorModelItem(this, rg.Group, rg.Reason)))
                            {
                                items.Add(rrsmItem);
                            }
                        }

                        break;

                    case RegistrationSourceType.None:
                    case RegistrationSourceType.Order:
                    case RegistrationSourceType.StaticTransaction:
                    default:

                        // Same pipeline as above except that the usage test accepts Out instead of
                        // In.
                        if (contractReasonGroups.Count > 0)
                        {
                            foreach (RegistrationReasonSelectorModelItem rrsmItem in contractReasonGroups
                                .OrderBy(r => r.Position)
                                .SelectMany(g => g.ReasonGroup.Reason.EmptyIfNull().OrderBy(r => r.Position).Select(r => new
                                    {
                                        Group = g.ReasonGroup,
                                        Reason = r
                                    }))
                                .Where(rg => rg.Group.Function == RegistrationReasonGroupFunction.Registration &&
                                    (rg.Reason.Usage == RegistrationUsage.Both || rg.Reason.Usage == RegistrationUsage.Out))
                                .Select(rg => new RegistrationReasonSelectorModelItem(this, rg.Group, rg.Reason)))
                            {
                                items.Add(rrsmItem);
                            }
                        }

                        break;
                }

                // Raised only on the success path, after every item has been added, so handlers
                // see the complete list.
                if (reasonsLoaded != null)
                {
                    reasonsLoaded(this, EventArgs.Empty);
                }
            }
        }

        public ObservableCollection<RegistrationReasonSelectorModelItem> Reasons
        {
            get
            {
                return items;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The add and remove accessors update the delegate without a lock. CompareExchange writes
        /// the combined delegate only if the field still holds the value that was read. Otherwise
        /// the loop retries with the newer value, so concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler ReasonsLoaded
        {
            add
            {
                EventHandler current;
                EventHandler expected;

                current = reasonsLoaded;
                do
                {
                    expected = current;
                    current = Interlocked.CompareExchange<EventHandler>(ref reasonsLoaded, (EventHandler)Delegate.Combine(expected, value), expected);
                } while (current != expected);
            }

            remove
            {
                EventHandler current;
                EventHandler expected;

                current = reasonsLoaded;
                do
                {
                    expected = current;
                    // Delegate.Remove returns null when the last handler goes, which is why the
                    // raise in OnRefreshComplete checks for null.
                    current = Interlocked.CompareExchange<EventHandler>(ref reasonsLoaded, (EventHandler)Delegate.Remove(expected, value), expected);
                } while (current != expected);
            }
        }

        #endregion
    }
}
