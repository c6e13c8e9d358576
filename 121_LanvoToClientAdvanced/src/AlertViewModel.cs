/*
 * Defines the rows of the alert list: an abstract base carrying an IsHeader flag and a Date, a
 * header row that summarises how many alerts were loaded, and a row that wraps one
 * workday-interval violation alert. The wrapping row reads its values from the alert each time a
 * property is read, and its IDs are what the list uses to move the UI to the right unit, employee
 * and date.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public abstract class AlertViewModel : ViewModel
    {
        public virtual Boolean IsHeader
        {
            get
            {
                return false;
            }
        }

        public abstract DateTime Date { get; }

        protected AlertViewModel( ViewModel parent )
            : base( parent )
        {
        }
    }

    public class AlertHeaderViewModel : AlertViewModel
    {
        private Int32 count;

        public String Description
        {
            get
            {
                // A count of exactly 101 shows the more-than-100 text instead of a number; any
                // other count, say 12, gives 12 followed by the localized alerts text.
                return count != 101 ? String.Format( "{0} {1}", count, Localization.GetString( "Text-Alerts" ) ) : Localization.GetString( "Text-MoreThan100Alerts" );
            }
        }

        public override Boolean IsHeader
        {
            get
            {
                return true;
            }
        }

        public override DateTime Date
        {
            get
            {
                // The header stands for no day, so it reports the smallest DateTime.
                return DateTime.MinValue;
            }
        }

        public AlertHeaderViewModel( ViewModel parent, Int32 count )
            : base( parent )
        {
            this.count = count;
        }
    }

    public class WorkdayIntervalViolationAlertViewModel : AlertViewModel
    {
        private WorkdayIntervalViolationAlert alert;

        public String Name
        {
            get
            {
                return alert.Resource.Employment.Employee.Name.Format();
            }
        }

        public String Description
        {
            get
            {
                return alert.WorkdayInterval.ViolationDescription;
            }
        }

        public override DateTime Date
        {
            get
            {
                return alert.Time;
            }
        }

        /// <summary>
        /// These four IDs feed the selection messages raised when the alert is chosen; each walks
        /// from the alert's resource to the unit, membership, employment or employee it names.
        /// </summary>
        public Int32 OrganizationalUnitId
        {
            get
            {
                return alert.Resource.OrganizationalUnit.Id.ToInternalInt().Value;
            }
        }

        public Int32 ResourceMembershipId
        {
            get
            {
                return alert.Resource.Id.ToInternalInt().Value;
            }
        }

        public Int32 EmploymentId
        {
            get
            {
                return alert.Resource.Employment.Id.ToInternalInt().Value;
            }
        }

        public Int32 EmployeeId
        {
            get
            {
                return alert.Resource.Employment.Employee.Id.ToInternalInt().Value;
            }
        }

        public WorkdayIntervalViolationAlertViewModel( ViewModel parent, WorkdayIntervalViolationAlert alert )
            : base( parent )
        {
            this.alert = alert;
        }
    }
}
