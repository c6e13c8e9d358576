/*
 * Holds one employment for display: its ids, its number, and its created and deleted dates as the
 * From/To range. It also builds a nested employee view model that has this employment as its
 * parent. Statistics start unset and are assigned later from outside. Assigning them raises a
 * change notification, so bound views refresh.
 */
namespace Planner
{
	using System;

	using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.DataModels;

	public class EmploymentViewModel : ViewModel
	{
		int _employmentId;
		DateTime _from;
		DateTime _to;
		string _employmentNumber;

		EmployeeViewModel _employee;
		int _resourceMembershipId;
        EmploymentStatisticsViewModel _statistics;

		public EmploymentViewModel(ViewModel parent, LanvoTo.WebTime.Bocif.Employment employment, int resourceMembershipId)
			: base(parent)
		{
			this._employmentId = employment.Id.ToInternalInt().Value;
			this._from = employment.Created;
			this._to = employment.Deleted;
			this._employmentNumber = employment.EmploymentNumber;
			this._employee = new EmployeeViewModel(this, employment.Employee);
			// The membership id is supplied by the caller rather than read from the employment
			// record.
			this._resourceMembershipId = resourceMembershipId;
		}
        
        #region Properties

        public int EmploymentId
		{
			get { return _employmentId; }
		}

		public int ResourceMembershipId
		{
			get { return _resourceMembershipId; }
		}

		public DateTime From
		{
			get { return _from; }
		}

		public DateTime To
		{
			get { return _to; }
		}

		public string EmploymentNumber
		{
			get { return _employmentNumber; }
		}

        public EmployeeViewModel Employee
		{
			get { return _employee; }
		}

        public EmploymentStatisticsViewModel Statistics
        {
            get { return _statistics; }
            // This is the only property that can change after construction and the only one that
            // notifies.
            set 
            { 
                _statistics = value;
                this.RaisePropertyChangedEvent(new[] { "Statistics" });
            }
        }

        #endregion
    }
}
