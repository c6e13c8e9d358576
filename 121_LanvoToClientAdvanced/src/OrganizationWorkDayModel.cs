/*
 * Represents one calendar day in the organization time-correction view. The day is the window from
 * date to date plus one day. Every content property asks the parent correction view model for
 * items in that window each time it is read, so nothing is cached here. Callers use the Invalidate
 * methods to raise change notifications so that bound views read the getters again. Equality rests
 * only on a number taken from a static counter, so two models for the same date are still
 * different, and InvalidateId makes a day unequal to its old self.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using System.Windows;
using M3.Presentation;
using System.Windows.Threading;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class OrganizationWorkDayModel : ViewModel
    {
        /// <summary>
        /// Shared by all instances. Each constructor call and each InvalidateId call takes the next
        /// value, so ids are handed out in order of creation.
        /// </summary>
        static int counter;
        OrganizationCorrectionViewModel schedule;
        DateTime date;
        bool isHighlighted;
        int id;

        public OrganizationWorkDayModel(OrganizationCorrectionViewModel parent, DateTime date, bool isHighlighted)
            : base(parent)
        {
            this.schedule = parent;
            this.date = date;
            this.isHighlighted = isHighlighted;
            InvalidateId();
        }

        public DateTime DayStart
        {
            get
            {
                return date;
            }
        }

        /// <summary>
        /// The exclusive end of the day. A date at midnight gives the next midnight, and this pair
        /// bounds every query to the parent.
        /// </summary>
        public DateTime DayEnd
        {
            get
            {
                return date.AddDays(1);
            }
        }

        /// <summary>
        /// Gives the day a new id. Equals and GetHashCode then treat it as a different object from
        /// before, which lets an equality-based consumer see it as a new item.
        /// </summary>
        public void InvalidateId()
        {
            id = counter++;
        }
        /// <summary>
        /// Covers the event-related properties and then the planned intervals. Intervals,
        /// EffectiveIntervals, SupplementalIntervals, InquiryIntervals, Administration, and
        /// IsInvalid are not raised by any Invalidate method here.
        /// </summary>
        public void InvalidateEvents()
        {
            RaisePropertyChangedEvent("Events","CostCentreRegistrations", "PersonnelLedgerRegistrations", "IsCorrected");
            InvalidatePlannedIntervals();
        }

        public void InvalidatePlannedIntervals()
        {
            RaisePropertyChangedEvent("PlannedAbsenceIntervals", "PlannedAttendanceIntervals");
        }

        public void InvalidateAccountTransactions()
        {
            RaisePropertyChangedEvent("AccountTransactions");
        }

        public bool IsHighlighted
        {
            get
            {
                return isHighlighted;
            }
            set
            {
                isHighlighted = value;
                RaisePropertyChangedEvent("IsHighlighted");
            }
        }

        public bool IsToday
        {
            get
            {
                return date.Date == DateTime.Today;
            }
        }

        /// <summary>
        /// Asks the parent whether any workday interval within this day's window is invalid.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return schedule.HasInvalidWorkdayInterval(DayStart, DayEnd);
            }
        }

        /// <summary>
        /// Planned intervals come first, then resulting intervals, then alerts. Each group is
        /// filtered to object by OfType, which also skips null items.
        /// </summary>
        public IEnumerable<object> Intervals
        {
            get
            {
                return schedule.GetPlannedIntervalsForDate(DayStart, DayEnd).OfType<object>()
                    .Concat(schedule.GetResultingIntervalsForDate(DayStart, DayEnd).OfType<object>())
                    .Concat(schedule.GetAlertsForDate(DayStart, DayEnd).OfType<object>());
            }
        }

        public IEnumerable<object> Events
        {
            get
            {
                return schedule.GetRegistrationsForDate(DayStart, DayEnd).OfType<object>()
                    .Concat(schedule.GetScheduleSubsititutionsForDate(DayStart, DayEnd).OfType<object>())
                    .Concat(schedule.GetNotesForDate(DayStart, DayEnd).OfType<object>())
                    .Concat(schedule.GetManualTransactionsForDate(DayStart, DayEnd).OfType<object>());
            }
        }

        public IEnumerable<object> CostCentreRegistrations
        {
            get
            {
                return schedule.GetCostCentreRegistrationsForDate(DayStart, DayEnd).OfType<object>();
            }
        }

        public IEnumerable<object> PersonnelLedgerRegistrations
        {
            get
            {
                return schedule.GetPersonnelLedgerRegistrationsForDate(DayStart, DayEnd).OfType<object>();
            }
        }

        public IEnumerable<CorrectionPlannedHourlyScheduleIntervalModel> PlannedAbsenceIntervals
        {
            get
            {
                return schedule.GetPlannedAbsenceForDate(DayStart, DayEnd);
            }
        }

        public IEnumerable<InquiryCorrectionPlannedIntervalViewModel> InquiryIntervals
        {
            get
            {
                return schedule.GetInquiryIntervalsForDate(DayStart, DayEnd);
            }
        }

        public IEnumerable<CorrectionPlannedHourlyScheduleIntervalModel> PlannedAttendanceIntervals
        {
            get
            {
                return schedule.GetPlannedAttendanceForDate(DayStart, DayEnd);
            }
        }

        public IEnumerable<CorrectionPlannedIntervalModel> EffectiveIntervals
        {
            get
            {
                return schedule.GetEffectiveIntervalsForDate(DayStart, DayEnd);
            }
        }

        public IEnumerable<CorrectionResultingIntervalModel> SupplementalIntervals
        {
            get
            {
                return schedule.GetSupplementalIntervalsForDate(DayStart, DayEnd);
            }
        }

        public IEnumerable<CorrectionAccountSumViewModel> AccountTransactions
        {
            get
            {
                return schedule.GetAccountTransactionsForDate(DayStart);
            }
        }

        public AdministrationViewModel Administration
        {
            get
            {
                return schedule.GetAdministrationForDate(DayStart);
            }
        }

        /// <summary>
        /// Treats the day as corrected if it has at least one registration not from a terminal, any
        /// manual transaction, or any note. A day with only terminal registrations is not
        /// corrected.
        /// </summary>
        public bool IsCorrected
        {
            get
            {
                return
                    schedule.GetRegistrationsForDate(DayStart, DayEnd).Any(r => !r.IsFromTerminal) ||
                    schedule.GetManualTransactionsForDate(DayStart, DayEnd).Any() ||
                    schedule.GetNotesForDate(DayStart, DayEnd).Any();
            }
        }

        public override bool Equals(object obj)
        {
            // Compares only the counter-based id. Two days with the same date but different ids
            // are not equal.
            return obj is OrganizationWorkDayModel && id == ((OrganizationWorkDayModel)obj).id;
        }

        public override int GetHashCode()
        {
            return id;
        }

    }

    public partial class WorkdayIntervalComparer : IEqualityComparer<WorkdayInterval>
    {
        private WorkdayIntervalComparer() { }
        /// <summary>
        /// Two workday intervals are equal when their Time values are equal. The private
        /// constructor makes Instance the only way to get this comparer.
        /// </summary>
        public bool Equals(WorkdayInterval x, WorkdayInterval y)
        {
            return x.Time == y.Time;
        }
        public static readonly IEqualityComparer<WorkdayInterval> Instance = new WorkdayIntervalComparer();
    }
}
