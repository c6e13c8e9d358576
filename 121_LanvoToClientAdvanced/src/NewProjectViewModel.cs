/*
 * Creates or edits a project in a modal window. It holds the name, description, terminal code,
 * dates, hidden flag, status and parent organisational unit. The constructor loads the unit tree
 * at once and picks UnitTreeItem: either a root item or the loaded item that matches the given
 * parent unit. OnSave builds a Project and runs Update or Create through DoAsyncWork. OnEndSave
 * then raises ProjectCreated, clears Name and closes the window opened by Show. In edit mode the
 * caller sets Id and Status before saving.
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
	public class NewProjectViewModel : ViewModel
	{
		#region Variables

		// Internals
		OrganizationProjectViewModel	_parent;

		// Properties
		string				_name;
		string				_description;
		string				_terminalCode;
		DateTime			_startDate;
		DateTime			_endDate;
		bool				_isHidden;
		ProjectStatusViewModel	_status;
		LanvoTo.WebTime.ViewModels.OrganizationalUnitSelectorModel	_organizationalUnits;
		LanvoTo.WebTime.Bocif.OrganizationalUnit                   _parentUnit;

		#endregion

		#region Events

		public event EventHandler ProjectCreated;

		#endregion

		#region Commands

		public ICommand	SaveCommand { get; private set; }

		#endregion		// Commands

		#region Constructors

		/// <summary>
		/// A null parentUnit selects a new root item. Otherwise First throws
		/// InvalidOperationException if no loaded unit has a matching id.
		/// </summary>
		public NewProjectViewModel(OrganizationProjectViewModel parent, bool isEdit, OrganizationalUnit parentUnit)
			: base(parent, false)
		{
			_parent = parent;
			_isEdit = isEdit;

			_startDate = DateTime.Now.Date;
			_endDate = System.DateTime.MaxValue;

			_organizationalUnits = new LanvoTo.WebTime.ViewModels.OrganizationalUnitSelectorModel(this, true);
			// The tree must be loaded now, because the lookup for UnitTreeItem below searches it.
			_organizationalUnits.RefreshNow();

			// Example: a parentUnit whose internal id is 7 matches the loaded item whose Id.Value
			// is the string "7".
			UnitTreeItem = (parentUnit == null)
			                   ? new LanvoTo.WebTime.ViewModels.OrganizationalUnitSelectorModelItem(
			                         this, LanvoTo.WebTime.ViewModels.OrganizationalUnitSelectorModel.RootUnit, true)
			                   : _organizationalUnits.First(o => o.Id.Value == parentUnit.Id.ToInternalInt().ToString());

            SaveCommand = new DelegateCommand(OnSave, () => IsValid);

			this.RaisePropertyChangedEvent("OrganizationalUnits", "UnitTreeITem");
		}

		#endregion

		#region Methods

		/// <summary>
		/// IsValid checks only the name; a project created without a chosen status is created active.
		/// </summary>
		void OnSave()
		{
			if (_isEdit)
			{
				var project = new Project();
				// In the edit path the unit comes straight from UnitTreeItem.Id, the same value
				// GetOrganizationalUnit wraps for a create.
				project.OrganizationalUnit = new OrganizationalUnit{Id = new[] {UnitTreeItem.Id}};
				project.Id = Id.ToIdentifierArray();
				project.Name = _name;
				project.Description = _description;
				project.TerminalCode = _terminalCode;
				project.Start = _startDate;
				project.End = _endDate;
				project.IsHidden = _isHidden;
				// The Specified flags for the hidden flag and the status are always true, so false
				// and default values are still sent.
				project.IsHiddenSpecified = true;
				project.StartSpecified = _startDate == DateTime.MinValue.Date ? false : true;
				project.EndSpecified = _endDate.Date == DateTime.MaxValue.Date ? false : true;
				// Unlike the create path there is no fallback here, so Status must be non-null
				// when editing.
				project.Status = _status.Id;
				project.StatusSpecified = true;

				DoAsyncWork(() =>
								BocifModel.Current.Project.Update(project, (project.Id.ToInternalInt().Value.ToString()), ViewPeriod.Always, new Dictionary<string, string>() { { "simpleupdate", "true" } }), OnEndSave);
			}
			else
			{
				var project			= new Project();
				project.Name		= _name;
				project.Description = _description;
				project.TerminalCode = _terminalCode;
				project.Start		= _startDate;
				project.End			= _endDate;
				project.IsHidden	= _isHidden;
				project.IsHiddenSpecified = true;
				project.StartSpecified = _startDate == DateTime.MinValue.Date ? false : true;
				project.EndSpecified = _endDate.Date == DateTime.MaxValue.Date ? false : true;
				project.OrganizationalUnit = GetOrganizationalUnit();
				// No chosen status means Active.
				project.Status = _status != null ? _status.Id : ProjectStatus.Active;
				project.StatusSpecified = true;

				DoAsyncWork(() =>
								BocifModel.Current.Project.Create(project), OnEndSave);
			}
		}

		private void OnEndSave()
		{
			if (ProjectCreated != null)
				ProjectCreated(this, EventArgs.Empty);

			Name           = string.Empty;

			if (_window != null)
			{
				_window.Close();

				_window = null;
			}
		}


		/// <summary>
		/// Wraps the identifier of the selected tree item, which is the root item when no parent
		/// unit was given.
		/// </summary>
		private OrganizationalUnit GetOrganizationalUnit()
		{
			var organizationalUnit = new OrganizationalUnit
			{
				Id = new Identifier[]
					   {
						   UnitTreeItem.Id
					   }
				};

			return organizationalUnit;
		}

		Window	_window;

		/// <summary>
		/// Unlike the ledger dialog, nothing is refreshed here; the unit list was loaded in the
		/// constructor.
		/// </summary>
		public void Show()
		{
			_window = new NewProjectWindow();
			_window.DataContext = this;
			_window.ShowDialog();
		}

		#endregion

		#region Properties

		public bool IsValid
		{
			get
			{
				return !string.IsNullOrEmpty(_name);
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


		public string TerminalCode
		{
			get { return _terminalCode; }
			set
			{
				_terminalCode = value;
				RaisePropertyChangedEvent("TerminalCode");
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

		public bool IsHidden
		{
			get { return _isHidden; }
			set
			{
				_isHidden = value;
				RaisePropertyChangedEvent("IsHidden");
			}
		}

        public ProjectStatusViewModel Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChangedEvent("Status");
            }
        }

        /// <summary>
        /// Each read yields new instances. A Status value matches one of them because
        /// ProjectStatusViewModel compares by Id.
        /// </summary>
        public IEnumerable<ProjectStatusViewModel> StatusValues
        {
            get { return ProjectStatusViewModel.GetTypes(); }
        }

		public OrganizationalUnit ParentUnit
		{
			get { return _parentUnit; }
			set
			{
				_parentUnit = value;
				RaisePropertyChangedEvent("ParentUnit");
			}
		}

		public LanvoTo.WebTime.ViewModels.OrganizationalUnitSelectorModel OrganizationalUnits
		{
			get { return _organizationalUnits; }
		}

		public LanvoTo.WebTime.ViewModels.OrganizationalUnitSelectorModelItem UnitTreeItem
		{
			get;
			set;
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
