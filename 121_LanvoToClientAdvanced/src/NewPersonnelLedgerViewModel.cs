/*
 * Collects the name, description, date range and subsidiary of a personnel ledger in a modal
 * window, then sends them to the backend as a create or an update. Show refreshes the subsidiary
 * list, preselects the entry whose hash code equals SubsidiaryId, and opens the dialog bound to
 * this view model. SaveCommand runs OnSave only while IsValid holds. OnSave builds a
 * PersonnelLedger from the fields and hands the call to DoAsyncWork, whose completion step
 * OnEndSave raises PersonnelLedgerCreated, clears Name and closes the window. In edit mode the
 * caller sets Id before saving, and sets SubsidiaryId before Show so that the preselection
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Input;

using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using System.IO;
using System.Printing;

namespace LanvoTo.Client.Advanced
{
	public class NewPersonnelLedgerViewModel : ViewModel
	{
		#region Variables

		// Internals
		OrganizationPersonnelLedgerViewModel	_parent;
		/// <summary>
		/// Kept in step with the shared view state by the handler registered in the constructor; it
		/// stays null until that state reports a selected unit.
		/// </summary>
		SelectedOrganizationalUnit				_organizationalUnit;
		LanvoTo.WebTime.ViewModels.SubsidiarySelectorModel			subsidiaries;
		LanvoTo.WebTime.ViewModels.SubsidiarySelectorModelItem		_subsidiary = null;

		// Properties
		string				_name;
		string				_description;
		DateTime			_startDate;
		DateTime			_endDate;
		/// <summary>
		/// Matched against GetHashCode of the loaded subsidiaries in Show; null means nothing is
		/// preselected.
		/// </summary>
		int?				_selectedSubsidiaryId;

		#endregion

		#region Events

		/// <summary>
		/// Raised after both a create and an update, once the async call has finished.
		/// </summary>
		public event EventHandler PersonnelLedgerCreated;

		#endregion

		#region Commands

		public ICommand	SaveCommand { get; private set; }

		#endregion		// Commands

		#region Constructors

		/// <summary>
		/// isEdit is fixed for the life of the view model and decides whether OnSave calls Update
		/// or Create.
		/// </summary>
		public NewPersonnelLedgerViewModel(OrganizationPersonnelLedgerViewModel parent, bool isEdit) : base(parent, false)
		{
			_parent = parent;
			_isEdit = isEdit;

			// A new ledger starts today at midnight and has no end: MaxValue makes OnSave send
			// EndSpecified as false.
			_startDate	= DateTime.Now.Date;
			_endDate	= System.DateTime.MaxValue;

			subsidiaries = new LanvoTo.WebTime.ViewModels.SubsidiarySelectorModel(this);

			SaveCommand			= new DelegateCommand(OnSave, () => IsValid);
			ViewState.RegisterOnChanged<SelectedOrganizationalUnit>
			(
				(s, a) => 
				{
					_organizationalUnit = a.NewValue;
				}
			);
		}

		#endregion

		#region Methods

		void OnSave()
		{
			if (_isEdit)
			{
				var personnelLedger		= new PersonnelLedger();
				// Id must already be set; the same identifier array is turned back into an
				// internal int string to form the Update key.
				personnelLedger.Id			= Id.ToIdentifierArray();
				personnelLedger.Name		= _name;
				personnelLedger.Description	= _description;
				personnelLedger.Start		= _startDate;
				personnelLedger.End			= _endDate;
				// Dates equal to the MinValue or MaxValue date are flagged unspecified so the
				// backend does not receive the sentinel. MaxValue has a nonzero time of day, so only
				// the date part of the end is compared.
				personnelLedger.StartSpecified = _startDate == DateTime.MinValue.Date ? false : true;
				personnelLedger.EndSpecified = _endDate.Date == DateTime.MaxValue.Date ? false : true;
				// Subsidiary is non-null here because IsValid requires it. Its hash code serves as
				// the company identifier, the same convention Show uses to find the preselected
				// item.
				personnelLedger.Company		= new Company { Id = Subsidiary.GetHashCode().ToIdentifierArray() };

				// The "simpleupdate" flag and ViewPeriod.Always are passed with every edit;
				// OnEndSave runs once the work completes.
				DoAsyncWork(() =>
								BocifModel.Current.PersonnelLedger.Update(personnelLedger, (personnelLedger.Id.ToInternalInt().Value.ToString()), ViewPeriod.Always, new Dictionary<string, string>() { { "simpleupdate", "true" } }), OnEndSave);
			}
			else
			{
				var personnelLedger		= new PersonnelLedger();
				personnelLedger.Name  		= _name;
				personnelLedger.Description	= _description;
				personnelLedger.Start		= _startDate;
				personnelLedger.End			= _endDate;
				personnelLedger.StartSpecified = _startDate == DateTime.MinValue.Date ? false : true;
				personnelLedger.EndSpecified = _endDate.Date == DateTime.MaxValue.Date ? false : true;
				personnelLedger.Company		= new Company { Id = Subsidiary.GetHashCode().ToIdentifierArray() };

				DoAsyncWork(() =>
								BocifModel.Current.PersonnelLedger.Create(personnelLedger), OnEndSave);
			}
		}

		/// <summary>
		/// Clearing Name makes IsValid false, so the command cannot save the same data twice.
		/// </summary>
		private void OnEndSave()
		{
			if (PersonnelLedgerCreated != null)
				PersonnelLedgerCreated(this, EventArgs.Empty);

			Name           = string.Empty;

			// _window is null when Show was never called, for example when saving without opening
			// the dialog.
			if (_window != null)
			{
				_window.Close();

				_window = null;
			}
		}


		/// <summary>
		/// Wraps the id of the currently selected organisational unit as a single string
		/// identifier; _organizationalUnit must be non-null.
		/// </summary>
		private OrganizationalUnit GetOrganizationalUnit()
		{
			var organizationalUnit = new OrganizationalUnit
			{
				Id = new Identifier[]
					   {
						   new Identifier()
							   {
								   Value = _organizationalUnit.Id.ToString()
							   }
					   }
			};

			return organizationalUnit;
		}

		/// <summary>
		/// Clears only the text fields and the preselection; the dates and the current Subsidiary
		/// keep their values.
		/// </summary>
		public void Reset()
		{
			Name = "";
			Description = "";
			_selectedSubsidiaryId = null;
		}

		Window	_window;

		public void Show()
		{
			subsidiaries.Refresh(false);

			// With SubsidiaryId 42, the first loaded item whose GetHashCode returns 42 is chosen.
			// If none matches, Subsidiary becomes null and saving stays disabled until the user
			// picks one.
			if (!_selectedSubsidiaryId.HasValue)
				Subsidiary = null;
			else
				Subsidiary = subsidiaries.Subsidiaries.Where(o => o.GetHashCode() == _selectedSubsidiaryId.Value).FirstOrDefault();

			_window = new NewPersonnelLedgerWindow();
			_window.DataContext = this;
			// ShowDialog blocks until the window closes, either through OnEndSave or by the user.
			_window.ShowDialog();
		}

		#endregion

		#region Properties

		public bool IsValid
		{
			get
			{
				return !string.IsNullOrEmpty(_name) && Subsidiary != null;
			}
		}


		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				RaisePropertyChangedEvent("Name");
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				RaisePropertyChangedEvent("Description");
			}
		}

		public DateTime StartDate
		{
			get { return _startDate; }
			set
			{
				_startDate = value;
				RaisePropertyChangedEvent("StartDate");
			}
		}

		public DateTime EndDate
		{
			get { return _endDate; }
			set
			{
				_endDate = value;
				RaisePropertyChangedEvent("EndDate");
			}
		}

		public LanvoTo.WebTime.ViewModels.SubsidiarySelectorModelItem Subsidiary
		{
			get { return _subsidiary; }
			set
			{
				_subsidiary = value;
				RaisePropertyChangedEvent("Subsidiary");
			}
		}

		public LanvoTo.WebTime.ViewModels.SubsidiarySelectorModel Subsidiaries
		{
			get { return subsidiaries; }
		}

		/// <summary>
		/// Write-only; the value is read only by Show, so it must be set before Show is called.
		/// </summary>
		public int? SubsidiaryId
		{
			set { _selectedSubsidiaryId = value; }
		}

		public int Id
		{
			get;
			set;
		}

		private bool _isEdit;

		#endregion
	}
}
