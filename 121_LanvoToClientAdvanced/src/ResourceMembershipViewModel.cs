using System;
using System.Windows.Threading;
using System.Linq;
using LanvoTo.WebTime.ViewModels.Project;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using System.Windows;
using M3.Presentation;
using PRITANEX.Help;

namespace LanvoTo.Client.Advanced {
    /// <summary>
    /// Represents a historic event in an Employment history.
    /// </summary>
    public class EmploymentHistoricEventViewModel {
        /// <summary>
        /// Gets the date of the event.
        /// </summary>
        public DateTime DateTime { get; private set; }
        /// <summary>
        /// Gets a localizedd description of the event.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Initializes a new instance of the EmploymentHistoricEventViewModel class.
        /// </summary>
        /// <param name="change">The HistoricEvent this instance represents.</param>
        /// <param name="type">Identifies the type of the change event.</param>
        /// <param name="contracts">The contracts to search for targets in.</param>
        public EmploymentHistoricEventViewModel(HistoricEvent change, EmploymentHistoryType type, ContractSelectorModel contracts) {
            DateTime = change.Time;

            if (type == EmploymentHistoryType.IsCostCentreEnabled) {
                var costCentreChangeEvent = (HistoricValueChangeEvent)change;

                // NewValue is compared case-insensitively with "true" and "false"; any other value
                // leaves Description null.
                if (costCentreChangeEvent.NewValue.ToLower() == "true") {
                    Description = Localization.GetString("Text-CostCentreEnabled");
                } else if (costCentreChangeEvent.NewValue.ToLower() == "false") {
                    Description = Localization.GetString("Text-CostCentreEnabledDeactivated");
                }
            } else if (type == EmploymentHistoryType.AutoReturnToCostCentreHome) {
                var costCentreChangeEvent = (HistoricValueChangeEvent)change;

                if (costCentreChangeEvent.NewValue.ToLower() == "true") {
                    Description = Localization.GetString("Text-AutoReturnToCostCentreHome");
                } else if (costCentreChangeEvent.NewValue.ToLower() == "false") {
                    Description = Localization.GetString("Text-AutoReturnToCostCentreHomeDeactivated");
                }
            } else if (type == EmploymentHistoryType.WeeklyWorkingHours) {
                var weeklyHoursChangeEvent = (HistoricValueChangeEvent)change;

                // OldValue and NewValue hold whole seconds as integer text; Int32.Parse throws on
                // empty or non-numeric text. For example, 144000 seconds is shown as a 40-hour
                // week.
                var oldValue = TimeAmountConverter.Format(TimeSpan.FromSeconds(Int32.Parse(weeklyHoursChangeEvent.OldValue)));
                var newValue = TimeAmountConverter.Format(TimeSpan.FromSeconds(Int32.Parse(weeklyHoursChangeEvent.NewValue)));
                Description = string.Format(Localization.GetString("Text-WeeklyHoursChangedFromTo"), oldValue, newValue);
            } else if (type == EmploymentHistoryType.ContractChange) {
                DateTime = change.Time;
                // This fixed text is kept as the description unless both contracts are found in
                // the supplied contracts.
                Description = "Avtalsbyte";

                var contractChangeEvent = (HistoricContractChangeEvent)change;
                // Both contracts and both of their ids must be present before any lookup, because
                // ToInternalIdentifier is called on each id.
                if (contractChangeEvent.OldContract != null && contractChangeEvent.OldContract.Id != null &&
                    contractChangeEvent.NewContract != null && contractChangeEvent.NewContract.Id != null) {
                    var oldContractId = contractChangeEvent.OldContract.Id.ToInternalIdentifier();
                    var newContractId = contractChangeEvent.NewContract.Id.ToInternalIdentifier();

                    var oldContract = contracts.Contracts
                       .Where(c => c.Id.Equals(oldContractId))
                       .FirstOrDefault();

                    var newContract = contracts.Contracts
                        .Where(c => c.Id.Equals(newContractId))
                        .FirstOrDefault();

                    // If either id matches no loaded contract, the fixed fallback text from above
                    // stays.
                    if (oldContract != null && newContract != null) {
                        Description = string.Format(Localization.GetString("Text-ContractChangedFromTo"), oldContract.Name, newContract.Name);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Represents a ResourceMembership
    /// </summary>
    public class ResourceMembershipViewModel : EditableViewModel {
        private OrganizationalUnitSelectorModel organizationalUnits;
        private ScheduleSelectorModel schedules;
        private RightsGroupSelectorModel rightsGroups;
        private RightsGroupSelectorModel fromPrimaryOrSecondaryRightsGroups;
        private ResourceMembershipHistoryViewModel history;

        private string employmentNumber;
        private Identifier[] resourceMembershipId;
        private bool isPrimary;
        private bool isAttestationDelegated;
        private bool isPayrollDelegated;

        private DateTime changeStart;
        private DateTime changeEnd;
        private DateTime employmentStart;
        private DateTime employmentEnd;

        private MessageBoxHelper messageBox;

        /// <summary>
        /// Gets the number of the employment this instance represents.
        /// </summary>
        public string EmploymentNumber {
            get { return employmentNumber; }
        }
        /// <summary>
        /// Gets a flag identifying if the resource membership is primary or not.
        /// </summary>
        public bool IsPrimary {
            get { return isPrimary; }
        }
        /// <summary>
        /// Gets or sets the flag identifying if attestations are delegated.
        /// </summary>
        public bool IsAttestationDelegated {
            get { return isAttestationDelegated; }
            set {
                isAttestationDelegated = value;
                RaisePropertyChangedEvent("IsAttestationDelegated");
            }
        }
        /// <summary>
        /// Gets the flag identifying if payroll is delegated.
        /// </summary>
        public bool IsPayrollDelegated {
            get { return isPayrollDelegated; }
        }
        /// <summary>
        /// Gets the selectable organizationalunits.
        /// </summary>
        public OrganizationalUnitSelectorModel OrganiationalUnits {
            get { return organizationalUnits; }
        }
        /// <summary>
        /// Gets or sets the selected organizationalunit.
        /// </summary>
        public OrganizationalUnitSelectorModelItem OrganizationalUnit {
            // The IgnoreNull coalesce registered for this property applies to null assignments.
            get { return GetPropertyValue<OrganizationalUnitSelectorModelItem>(OrganizationalUnitProperty); }
            // The unit tree is expanded to the selection on every assignment, so the chosen unit
            // is shown in the selector.
            set { SetPropertyValue(OrganizationalUnitProperty, value); organizationalUnits.ExpandTo(value); }
        }
        /// <summary>
        /// Gets or sets the history.
        /// </summary>
        public ResourceMembershipHistoryViewModel History {
            get { return history; }
            set { history = value; RaisePropertyChangedEvent("History"); }
        }
        /// <summary>
        /// Gets the selectable schedules.
        /// </summary>
        public ScheduleSelectorModel Schedules {
            get { return schedules; }
        }
        /// <summary>
        /// Gets or sets the selected schedule.
        /// </summary>
        public ScheduleSelectorModelItem Schedule {
            get { return GetPropertyValue<ScheduleSelectorModelItem>(ScheduleProperty); }
            set { SetPropertyValue(ScheduleProperty, value); }
        }
        /// <summary>
        /// Gets the selectable rights groups.
        /// </summary>
        public RightsGroupSelectorModel RightsGroups {
            get { return rightsGroups; }
        }
        /// <summary>
        /// Gets the selectable rights groups that can be delegated from primary or secondary.
        /// </summary>
        public RightsGroupSelectorModel FromPrimaryOrSecondaryRightsGroups {
            get { return fromPrimaryOrSecondaryRightsGroups; }
        }
        /// <summary>
        /// Gets or sets the selected personal rights group.
        /// </summary>
        public RightsGroupSelectorModelItem PersonalRights {
            get { return GetPropertyValue<RightsGroupSelectorModelItem>(PersonalRightsProperty); }
            set { SetPropertyValue(PersonalRightsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the selected delegated rights group.
        /// </summary>
        public RightsGroupSelectorModelItem DelegatedRights {
            get { return GetPropertyValue<RightsGroupSelectorModelItem>(DelegatedRightsProperty); }
            set { SetPropertyValue(DelegatedRightsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the selected rights inherited from Primary rights group.
        /// </summary>
        public RightsGroupSelectorModelItem RightsFromPrimary {
            get { return GetPropertyValue<RightsGroupSelectorModelItem>(RightsFromPrimaryProperty); }
            set { SetPropertyValue(RightsFromPrimaryProperty, value); }
        }
        /// <summary>
        /// Gets or sets a boolean value indicating that the selected schedule should be a shared schedule.
        /// </summary>
        public bool UseSharedSchedule {
            get { return GetPropertyValue<bool>(UseSharedScheduleProperty); }
            set { SetPropertyValue(UseSharedScheduleProperty, value); }
        }
        /// <summary>
        /// Gets or sets the from date..
        /// </summary>
        public DateTime FromDate {
            get { return GetPropertyValue<DateTime>(FromDateProperty); }
            set { SetPropertyValue(FromDateProperty, value); }
        }
        /// <summary>
        /// Gets or sets the to date.
        /// </summary>
        public DateTime ToDate {
            get { return GetPropertyValue<DateTime>(ToDateProperty); }
            set { SetPropertyValue(ToDateProperty, value); }
        }
        /// <summary>
        /// Gets the minimum allowed value for the From Date property.
        /// </summary>
        public DateTime MinimumFromDate {
            get { return employmentStart; }
        }
        /// <summary>
        /// Gets the maximum allowed value for the To Date property.
        /// </summary>
        public DateTime MaximumToDate {
            get { return employmentEnd; }
        }

        /// <summary>
        /// Gets or sets the ChangeStart property.
        /// This property represents the start date of the ResourceMembership change.
        /// </summary>
        public DateTime ChangeStart {
            get { return changeStart; }
            set {
                changeStart = value;
                RaisePropertyChangedEvent("ChangeStart");
            }
        }

        /// <summary>
        /// Gets or sets the ChangeEnd property.
        /// This property represents the end date of the ResourceMembership change.
        /// </summary>
        public DateTime ChangeEnd {
            get { return changeEnd; }
            set {
                changeEnd = value;
                RaisePropertyChangedEvent("ChangeEnd");
            }
        }

        /// <summary>
        /// Gets the minimum allowed value for the ChangeStart property.
        /// </summary>
        public DateTime MinimumChangeStart {
            get { return FromDate; }
        }
        /// <summary>
        /// Gets the maximum allowed value for the ChangeEnd property.
        /// </summary>
        public DateTime MaximumChangeEnd {
            get { return ToDate; }
        }
        /// <summary>
        /// Gets the identifier of the resource membership.
        /// </summary>
        public Identifier[] Id {
            get { return resourceMembershipId; }
        }

        // Identifies the OrganizationalUnit dynamic property
        private static readonly IDynamicProperty OrganizationalUnitProperty = EditableViewModel.RegisterProperty<OrganizationalUnitSelectorModelItem>("OrganizationalUnit", typeof(ResourceMembershipViewModel), false, null, null, Coalesce<OrganizationalUnitSelectorModelItem>.IgnoreNull);

        // Identifies the Schedule dynamic property
        private static readonly IDynamicProperty ScheduleProperty = EditableViewModel.RegisterProperty<ScheduleSelectorModelItem>("Schedule", typeof(ResourceMembershipViewModel), false, null, null, Coalesce<ScheduleSelectorModelItem>.IgnoreNull);

        // Identifies the PersonalRights dynamic property
        private static readonly IDynamicProperty PersonalRightsProperty = EditableViewModel.RegisterProperty<RightsGroupSelectorModelItem>("PersonalRights", typeof(ResourceMembershipViewModel), false, null, null, Coalesce<RightsGroupSelectorModelItem>.IgnoreNull);

        // Identifies the DelegatedRights dynamic property
        private static readonly IDynamicProperty DelegatedRightsProperty = EditableViewModel.RegisterProperty<RightsGroupSelectorModelItem>("DelegatedRights", typeof(ResourceMembershipViewModel), false, null, null, Coalesce<RightsGroupSelectorModelItem>.IgnoreNull);

        // Identifies the RightsFromPrimary dynamic property
        private static readonly IDynamicProperty RightsFromPrimaryProperty = EditableViewModel.RegisterProperty<RightsGroupSelectorModelItem>("RightsFromPrimary", typeof(ResourceMembershipViewModel), false, null, null, Coalesce<RightsGroupSelectorModelItem>.IgnoreNull);

        // Identifies the UseSharedSchedule dynamic property
        private static readonly IDynamicProperty UseSharedScheduleProperty = EditableViewModel.RegisterProperty<bool>("UseSharedSchedule", typeof(ResourceMembershipViewModel), false);

        // Identifies the dynamic properties associated with this view model
        private static readonly IDynamicProperty FromDateProperty = EditableViewModel.RegisterProperty<DateTime>("FromDate", typeof(ResourceMembershipViewModel));
        private static readonly IDynamicProperty ToDateProperty = EditableViewModel.RegisterProperty<DateTime>("ToDate", typeof(ResourceMembershipViewModel));

        /// <summary>
        /// Parameterless constructor leaves every selector, date and id unset; members that read
        /// them fail or return defaults until they are filled.
        /// </summary>
        public ResourceMembershipViewModel() : base(null, true) { }

        /// <summary>
        /// Initializes a new instance of the ResourceMembershipViewModel class.
        /// </summary>
        /// <param name="parent">The parent expected to be notified about unsaved changes.</param>
        /// <param name="resourceMembership">The ResourceMembership this instance represents.</param>
        public ResourceMembershipViewModel(ViewModel parent, ResourceMembership resourceMembership, Employment employment)
            : base(parent, true) {
            resourceMembershipId = resourceMembership.Id;
            employmentNumber = employment.EmploymentNumber;
            isPrimary = resourceMembership.IsPrimary;
            // A primary membership always counts as delegated for attestation and payroll,
            // whatever the stored flags say.
            isAttestationDelegated = resourceMembership.IsPrimary || resourceMembership.IsAttestationDelegated;
            isPayrollDelegated = resourceMembership.IsPrimary || resourceMembership.IsPayrollDelegated;

            FromDate = resourceMembership.Created;
            ToDate = resourceMembership.Deleted;

            // The unit selector must exist before OrganizationalUnit is assigned, because the
            // setter calls ExpandTo on it.
            organizationalUnits = new OrganizationalUnitSelectorModel(this, false);

            if (resourceMembership.OrganizationalUnit != null) {
                OrganizationalUnit = new OrganizationalUnitSelectorModelItem(this, resourceMembership.OrganizationalUnit, true);
            }

            if (resourceMembership.PlannedSchedule != null) {
                // Schedule must be set before the schedule selector is built, because that
                // selector is seeded with the current Schedule, which may be null.
                Schedule = CreateScheduleSelectorItem(resourceMembership.PlannedSchedule);
            }

            schedules = new ScheduleSelectorModel(this, true, new[] { Schedule });

            rightsGroups = new RightsGroupSelectorModel(this, true);
            fromPrimaryOrSecondaryRightsGroups = new RightsGroupSelectorModel(this, true);

            // PersonalRights.Item may be something other than a RightsGroup; in that case, or when
            // it is missing, the item wraps a null group.
            PersonalRights = new RightsGroupSelectorModelItem(this, resourceMembership.PersonalRights != null && resourceMembership.PersonalRights.Item != null && resourceMembership.PersonalRights.Item is RightsGroup ?
                (RightsGroup)resourceMembership.PersonalRights.Item :
                (RightsGroup)null);
            DelegatedRights = new RightsGroupSelectorModelItem(this, resourceMembership.DelegatedRights != null && resourceMembership.DelegatedRights.Rights != null ?
                resourceMembership.DelegatedRights.Rights :
                null);
            RightsFromPrimary = new RightsGroupSelectorModelItem(this, resourceMembership.RightsFromPrimary != null && resourceMembership.RightsFromPrimary.Rights != null ?
                resourceMembership.RightsFromPrimary.Rights :
                null);

            if (ResourceMembershipHistoryViewModel.HasHistory(resourceMembership.History)) {
                // Two load events each run this handler; History is built only once both selectors
                // report loaded, since the history looks up names in both. If both load events
                // fire after that point, History is rebuilt.
                EventHandler loadedHandler = (s, a) => {
                    if (schedules.IsLoaded && organizationalUnits.IsLoaded) {
                        History = new ResourceMembershipHistoryViewModel(resourceMembership.History, organizationalUnits, schedules);
                    }
                };

                schedules.SchedulesLoaded += loadedHandler;
                organizationalUnits.OrganizationalUnitsLoaded += loadedHandler;
            }

            // The change period starts today but never before FromDate. For example, with FromDate
            // at the start of next month, the change starts at that date instead of today.
            changeStart = DateTime.Today < MinimumChangeStart ? MinimumChangeStart : DateTime.Today;
            // This reads ToDate, so the change period ends at the membership end by default.
            changeEnd = MaximumChangeEnd;

            // Employment bounds are set last; MinimumFromDate and MaximumToDate return defaults
            // until this runs.
            employmentStart = employment.Created;
            employmentEnd = employment.Deleted;
        }

        /// <summary>
        /// Gets the ResourceMembership this instance represents.
        /// </summary>
        /// <returns>The ResourceMmbership.</returns>
        public ResourceMembership GetResourceMembership() {
            // A schedule is sent only when the user changed it, so an unchanged schedule is left
            // out of the update.
            var plannedSchedule =
                IsPropertyChanged(ScheduleProperty) && Schedule != null ?
                Schedule.GetReference() :
                null;

            // A membership created without a unit sends no unit.
            return new ResourceMembership {
                Id = resourceMembershipId,
                OrganizationalUnit = OrganizationalUnit != null ? OrganizationalUnit.GetOrganizationalUnitId() : null,
                PlannedSchedule = plannedSchedule != null ?
                new ResourcePlannedSchedule {
                    Attendance = new ScheduleCollection {
                        Item = plannedSchedule
                    }
                }
                : null,
                IsPrimarySpecified = true,
                IsPrimary = isPrimary,
                IsAttestationDelegatedSpecified = true,
                IsAttestationDelegated = isAttestationDelegated,
                PersonalRights = new PersonalRights {
                    Item = PersonalRights.Id != null ?
                    new RightsGroup {
                        Id = new[] { PersonalRights.Id }
                    }
                    : new object()
                },
                RightsFromPrimary = new DelegatedRights {
                    Rights = RightsFromPrimary.Id != null ?
                    new RightsGroup {
                        Id = new[] { RightsFromPrimary.Id }
                    }
                    : null
                },
                DelegatedRights = new DelegatedRights {
                    Rights = DelegatedRights.Id != null ?
                    new RightsGroup {
                        Id = new[] { DelegatedRights.Id }
                    }
                    : null
                },
                Created = FromDate,
                CreatedSpecified = IsPropertyChanged(FromDateProperty),
                Deleted = ToDate,
                DeletedSpecified = IsPropertyChanged(ToDateProperty)
            };
        }

        /// <summary>
        /// Returns null when there is no attendance schedule. An hourly schedule cannot be
        /// selected, so a placeholder stands in for it.
        /// </summary>
        private ScheduleSelectorModelItem CreateScheduleSelectorItem(ResourcePlannedSchedule plannedSchedule) {
            if (plannedSchedule.Attendance != null && plannedSchedule.Attendance.Item != null) {
                if (plannedSchedule.Attendance.Item is HourlySchedule) {
                    // HourlySchedule is not allowed, so we make a placeholder
                    return ScheduleSelectorModelItem.GetHourlyPlaceholder(this);
                } else {
                    return new ScheduleSelectorModelItem(this, plannedSchedule.Attendance.Item);
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// The service call and OnEndSave run in order, with no completion callback.
        /// </summary>
        protected override void OnBeginSave() {
            var resourceMembership = GetResourceMembership();

            // Only the date parts of the change period are sent, as absolute boundaries.
            ViewPeriod viewPeriod = new ViewPeriod {
                Start = DateTimeBoundary.CreateAbsolute(ChangeStart.Date),
                End = DateTimeBoundary.CreateAbsolute(ChangeEnd.Date)
            };

            BocifModel.Current.GetResourceMembershipService().UpdateResourceMembership(OrganizationIdentifier.Default, resourceMembership, viewPeriod);

            base.OnEndSave();
        }
    }
}
