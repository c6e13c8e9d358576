using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

using M3.Presentation.ViewModel;

using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace WebTimeTouch
{
  /// <summary>
  /// Representation of an employee in the Touch client.
  /// </summary>
  public class TouchEmployeeViewModel : SimpleEmployeeViewModel
  {
    /// <summary>
    /// Gets the command for the Exe-button.
    /// </summary>
    public ICommand ExeButtonCommand { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="TouchEmployeeViewModel"/> class.
    /// </summary>
    /// <param name="employee">Employee instance</param>
    /// <param name="touchModel">The current TouchViewModel</param>
    public TouchEmployeeViewModel(Employee employee, TouchViewModel touchModel)
      : base(touchModel, false, employee)
    {
      // The first employment is treated as the current one; with no employments this stays null
      // rather than throwing.
      _employment = employee.Employments.FirstOrDefault();
      _isProjectOpen = false;

      // TimeBanks is capped at the first five entries at runtime, while design mode keeps the full
      // list, so the designer can show more banks than the terminal ever will.
      if(!DesignHelper.InDesignMode)
        this.TimeBanks = this.TimeBanks.Take(5).ToList();

      // The project view model exists only when the licence is set at construction time; otherwise
      // ProjectViewModel stays null for the life of this instance, and bindings must tolerate
      // that.
      if (HasProjectLicence) // Determine open project
      {
        _projectViewModel = new ProjectViewModel(this);
      }

      if (HasPersonnelLedgerLicence) // Determine if personnel ledger exists
      {
        // The ledger is keyed by the employee id converted to an internal int and then to a
        // string; .Value throws if that conversion yields no value, so an employee without an
        // internal id fails construction when the licence is on.
        _personnelLedgerControlViewModel = new PersonnelLedgerControlViewModel(touchModel,
          employee.Id.ToInternalInt().Value.ToString());
      }
      // Settings

      _settings = touchModel.Settings;

      // The command is created last so that _settings is already assigned when it can first run.
      ExeButtonCommand = new DelegateCommand(OnExeButtonCommand);
    }


    /// <summary>
    /// Handles the Exe-button command.
    /// </summary>
    private void OnExeButtonCommand()
    {
      try
      {
        // A missing file is reported as a status message instead of an exception, so the terminal
        // returns to Idle with the path shown for three seconds.
        if (File.Exists(_settings.ExeButtonPath))
        {
          // The argument is the prefix joined directly to the employee number, with no separator
          // added; for example prefix "/emp=" and number 1234 give "/emp=1234".
          System.Diagnostics.Process.Start(_settings.ExeButtonPath, 
            _settings.ExeButtonArgumentPrefix + this.Employee.EmployeeNumber);
        }
        else
        {
          TouchModel.SetState(TouchViewState.Idle, "Hittar inte fil:" + _settings.ExeButtonPath, TimeSpan.FromSeconds(3.0d));
        }
      }
      catch (Exception ex)
      {
        // Any failure from starting the process is shown as its message for three seconds, so the
        // handler never lets an exception leave the button click.
        TouchModel.SetState(TouchViewState.Idle, ex.Message, TimeSpan.FromSeconds(3.0d));
      }
    }

    /// <summary>
    /// Gets the current employment for the employee.
    /// </summary>
    public Employment Employment
    {
      get { return _employment; }
    }

    /// <summary>
    /// Gets the current TouchViewModel
    /// </summary>
    public TouchViewModel TouchModel
    {
      // Valid only because the constructor always passes a TouchViewModel as the parent; any other
      // parent makes this cast throw.
      get { return (TouchViewModel)ParentModel; }
    }

    /// <summary>
    /// Gets the ICommand used to cancel a registration.
    /// </summary>
    public override ICommand CancelRegistration
    {
      // Registration commands are delegated to the touch model so that submit and cancel act on
      // the terminal-wide registration, not on a per-employee copy.
      get { return this.TouchModel.CancelRegistration; }
    }

    /// <summary>
    /// Gets the ICommand used to submit a registration.
    /// </summary>
    public override ICommand SubmitRegistration
    {
      get { return this.TouchModel.SubmitRegistration; }
    }

    /// <summary>
    /// Gets or sets if the workday window is open.
    /// </summary>
    public bool IsWorkdayOpen
    {
      get { return _isWorkdayOpen; }
      set
      {
        _isWorkdayOpen = value;
        RaisePropertyChangedEvent("IsWorkdayOpen");
      }
    }

    /// <summary>
    /// Gets or sets if the plan absence window is open.
    /// </summary>
    public bool IsPlanAbsenceOpen
    {
      get { return _isPlanAbsenceOpen; }
      set
      {
        _isPlanAbsenceOpen = value;
        RaisePropertyChangedEvent("IsPlanAbsenceOpen");
      }
    }

    /// <summary>
    /// Gets or sets if the plan schedule window is open.
    /// </summary>
    public bool IsPlanScheduleOpen
    {
      get { return this._isPlanScheduleOpen; }
      set
      {
        _isPlanScheduleOpen = value;
        RaisePropertyChangedEvent("IsPlanScheduleOpen");
      }
    }

    /// <summary>
    /// Gets or sets if the switch cost centre window is open.
    /// </summary>
    public bool IsSwitchCostCentreOpen
    {
      get { return _isSwitchCostCentreOpen; }
      set
      {
        _isSwitchCostCentreOpen = value;
        RaisePropertyChangedEvent("IsSwitchCostCentreOpen");
      }
    }

    /// <summary>
    /// Gets or sets if the switch project window is open.
    /// </summary>
    public bool IsProjectOpen
    {
      get { return _isProjectOpen; }
      set
      {
        _isProjectOpen = value;
        RaisePropertyChangedEvent("IsProjectOpen");
      }
    }

    /// <summary>
    /// Gets or sets if the personnel ledger window is open.
    /// </summary>
    public bool IsPersonnelLedgerOpen
    {
      get { return _isPersonnelLedgerOpen; }
      set
      {
        _isPersonnelLedgerOpen = value;
        RaisePropertyChangedEvent("IsPersonnelLedgerOpen");
      }
    }

    /// <summary>
    /// Gets if cost centre reporting license is set.
    /// </summary>
    public bool HasCostCentreLicence
    {
      get
      {
        // Each licence flag counts only when its Specified companion is also true, so an
        // unspecified flag reads as false. Only the first organization's licensing is consulted,
        // and First() throws if there are none.
        return (BocifModel.Current.Organizations.First().Licensing.CostCentreReportingSpecified) &&
          (BocifModel.Current.Organizations.First().Licensing.CostCentreReporting);
      }
    }

    /// <summary>
    /// Gets if project reporting license is set.
    /// </summary>
    public bool HasProjectLicence
    {
      get
      {
        return (BocifModel.Current.Organizations.First().Licensing.ProjectReportingSpecified) &&
          (BocifModel.Current.Organizations.First().Licensing.ProjectReporting);
      }
    }

    /// <summary>
    /// Gets if personnel ledger license is set.
    /// </summary>
    public bool HasPersonnelLedgerLicence
    {
      get
      {
        return (BocifModel.Current.Organizations.First().Licensing.PersonnelLedgerSpecified) &&
          (BocifModel.Current.Organizations.First().Licensing.PersonnelLedger);
      }
    }

    /// <summary>
    /// Gets if the employee has any plan scheduled work reasons.
    /// </summary>
    public bool HasPlanSchedules
    {
      get
      {
        // Return FALSE if employee doesnt have a PLAN_SCHEDULE bound contract
        var employment = this.Employee.Employments.First();

        // Employments.First() throws on an empty list, so the null check here only covers a null
        // first element; this differs from the constructor, which uses FirstOrDefault and
        // tolerates an employee with no employments.
        if (employment == null ||
          employment.Contract == null ||
          employment.Contract.RegistrationReasons == null ||
          !employment.Contract.RegistrationReasons.Any())
          return false;

        // Only the first reason whose group is flagged PlanSchedule is inspected; other reasons in
        // the same contract with that group function are ignored. A reason with a null ReasonGroup
        // is skipped.
        var planScheduleReasonGroup =
          employment.Contract.RegistrationReasons.Where(o =>
            (o.ReasonGroup != null) &&
            (o.ReasonGroup.FunctionSpecified) &&
            (o.ReasonGroup.Function == RegistrationReasonGroupFunction.ScheduleSubstitution)).FirstOrDefault();

        if (planScheduleReasonGroup == null ||
          planScheduleReasonGroup.ReasonGroup == null ||
          planScheduleReasonGroup.ReasonGroup.Reason == null ||
          !planScheduleReasonGroup.ReasonGroup.Reason.Any())
          return false;

        // A reason counts only if it has a substitution schedule and its usage is explicitly
        // Always or User; an unspecified usage excludes it even when a schedule is present.
        return
          (planScheduleReasonGroup.ReasonGroup.Reason.Where(o =>
            (o.SubstitutionSchedule != null) &&
            (o.UsageSpecified) &&
            ((o.Usage == RegistrationUsage.TerminalAndManual) || (o.Usage == RegistrationUsage.User))).Count() > 0);
      }
    }

    /// <summary>
    /// Gets the WorkdayViewModel for this employee.
    /// </summary>
    public WorkdayViewModel Workday
    {
      get
      {
        // Created on first access and then reused, so the workday state survives closing and
        // reopening its window for this employee.
        if (_workday == null)
          _workday = new WorkdayViewModel(Employee);

        return _workday;
      }
    }

    /// <summary>
    /// Gets the PlanAbsenceViewModel for this employee.
    /// </summary>
    public PlanAbsenceViewModel PlanAbsence
    {
      get
      {
        // Like the other panels it is built lazily once; it takes the first employment, so First()
        // throws here for an employee without employments.
        if (_planAbsence == null)
          _planAbsence = new PlanAbsenceViewModel(this.Employee.Employments.First(), TouchModel);

        return _planAbsence;
      }
    }

    /// <summary>
    /// Gets the PlanScheduleViewModel for this employee.
    /// </summary>
    public PlanScheduleViewModel PlanSchedule
    {
      get
      {
        if (_planSchedule == null)
          _planSchedule = new PlanScheduleViewModel(this.Employee.Employments.First(), TouchModel);

        return _planSchedule;
      }
    }

    /// <summary>
    /// Gets the SwitchCostCentreViewModel for this employee.
    /// </summary>
    public SwitchCostCentreViewModel SwitchCostCentre
    {
      get
      {
        // The shared switch command comes from the touch model, so every cost centre row of every
        // employee triggers the same command and tells rows apart by its own data.
        if (_switchCostCentre == null)
          _switchCostCentre = new SwitchCostCentreViewModel(this, this.Employee.Employments.First(),
            TouchModel.SwitchCostCentre);

        return _switchCostCentre;
      }
    }

    /// <summary>
    /// Gets the ProjectViewModel for this employee.
    /// </summary>
    public ProjectViewModel ProjectViewModel
    {
      get
      {
        return _projectViewModel;
      }
    }

    /// <summary>
    /// Gets the PersonnelLedgerControlViewModel for this employee.
    /// </summary>
    public PersonnelLedgerControlViewModel PersonnelLedgerControlViewModel
    {
      get
      {
        return _personnelLedgerControlViewModel;
      }
    }

    /// <summary>
    /// Gets the current TouchSettingsViewModel
    /// </summary>
    public TouchSettingsViewModel Settings
    {
      get { return _settings; }
    }

    /// <summary>
    /// Gets or sets a list all cost centers.
    /// </summary>
    public ObservableCollection<SimpleCostCentreViewModel> AllCostCenters
    {
      get { return _allCostCenters; }
      set
      {
        _allCostCenters = value;
        RaisePropertyChangedEvent("AllCostCenters");
      }
    }

    /// <summary>
    /// The current workday ViewModel
    /// </summary>
    private WorkdayViewModel _workday;

    /// <summary>
    /// The current plan absence ViewModel
    /// </summary>
    private PlanAbsenceViewModel _planAbsence;

    /// <summary>
    /// The current plan schedule ViewModel
    /// </summary>
    private PlanScheduleViewModel _planSchedule;

    /// <summary>
    /// The current switch cost centre ViewModel
    /// </summary>
    private SwitchCostCentreViewModel _switchCostCentre;

    /// <summary>
    /// The current switch project ViewModel
    /// </summary>
    private ProjectViewModel _projectViewModel;

    /// <summary>
    /// The current Touch settings
    /// </summary>
    private TouchSettingsViewModel _settings;

    /// <summary>
    /// The current personnel ledger ViewModel
    /// </summary>
    private PersonnelLedgerControlViewModel _personnelLedgerControlViewModel;

    /// <summary>
    /// The current employment
    /// </summary>
    private Employment _employment;

    /// <summary>
    /// State indicating if the workday window is open
    /// </summary>
    private bool _isWorkdayOpen;

    /// <summary>
    /// State indicating if the plan absence window is open
    /// </summary>
    private bool _isPlanAbsenceOpen;

    /// <summary>
    /// State indicating if the switch cost centre window is open
    /// </summary>
    private bool _isSwitchCostCentreOpen;

    /// <summary>
    /// State indicating if the switch project window is open
    /// </summary>
    private bool _isProjectOpen;

    /// <summary>
    /// State indicating if the plan schedule window is open
    /// </summary>
    private bool _isPlanScheduleOpen;

    /// <summary>
    /// State indicating if the personnel ledger window is open
    /// </summary>
    private bool _isPersonnelLedgerOpen;

    /// <summary>
    /// Endcased list of all costcenters
    /// </summary>
    private ObservableCollection<SimpleCostCentreViewModel> _allCostCenters;
  }

  /// <summary>
  /// Representation of a switch cost centre ViewModel
  /// </summary>
  public class SwitchCostCentreViewModel : ViewModel
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SwitchCostCentreViewModel"/> class.
    /// </summary>
    /// <param name="parent">The parent ViewModel</param>
    /// <param name="employment">The Employment</param>
    /// <param name="internalSwitchCostCentre">Internal switch cost center command</param>
    public SwitchCostCentreViewModel(ViewModel parent, Employment employment, ICommand internalSwitchCostCentre) 
      : base(parent)
    {
      this.employment = employment;
      this.internalSwitchCostCentre = internalSwitchCostCentre;
      ParseCostCentres();
    }

    /// <summary>
    /// Parses the all cost centers
    /// </summary>
    private void ParseCostCentres()
    {
      // Memberships without an organizational unit are dropped, so each listed cost centre has at
      // least a unit name. The list is built once in the constructor and is not refreshed if
      // memberships change later.
      this.CostCentres =
        (from r in employment.ResourceMemberships where r.OrganizationalUnit != null
         select new CostCentreViewModel(r, internalSwitchCostCentre)).ToList();
    }

    /// <summary>
    /// Gets or sets the current Cost centers
    /// </summary>
    public List<CostCentreViewModel> CostCentres
    {
      get { return costCentres; }
      private set
      {
        costCentres = value;
        RaisePropertyChangedEvent("CostCentres");
      }
    }

    /// <summary>
    /// The current Employment
    /// </summary>
    private Employment employment;

    /// <summary>
    /// The current list of cost centers
    /// </summary>
    private List<CostCentreViewModel> costCentres;

    /// <summary>
    /// The current internalSwitchCostCentre-command
    /// </summary>
    private ICommand internalSwitchCostCentre;
  }

  /// <summary>
  /// A helper class for class CostCentreViewModel
  /// </summary>
  public class SimpleCostCentreViewModel
  {
    /// <summary>
    /// Gets or sets the name of the costcenter
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the name of the unit that the cost is allocted to.
    /// </summary>
    public string UnitName { get; set; }

    /// <summary>
    /// Gets or sets the id of the costcenter
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleCostCentreViewModel"/> class
    /// </summary>
    /// <param name="name">Display name</param>
    /// <param name="unitName">Assigned unit name</param>
    /// <param name="id">Id</param>
    public SimpleCostCentreViewModel(string name, string unitName, int id)
    {
      Name = name;
      UnitName = unitName;
      Id = id;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
    public override string ToString()
    {
      // For example unit "Stores" and name "CC10" give "Stores(CC10)"; a null part is rendered as
      // empty.
      return UnitName + "(" + Name + ")";
    }

  }

  /// <summary>
  /// View model for one cost center
  /// </summary>
  public class CostCentreViewModel : ViewModel
  {
    /// <summary>
    /// Gets the current resource membership id
    /// </summary>
    public Identifier ResourceMembershipId
    {
      get { return resourceMembershipId; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is home.
    /// </summary>
    public bool IsHome
    {
      get { return isHome; }
    }

    /// <summary>
    /// Gets the name of the cost centre.
    /// </summary>
    public string CostCentreName
    {
      get { return costCentreName; }
    }

    /// <summary>
    /// Gets the name of the unit.
    /// </summary>
    public string UnitName
    {
      get { return unitName; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has cost centre.
    /// </summary>
    public bool HasCostCentre
    {
      // An empty name is treated the same as no cost centre at all.
      get { return !string.IsNullOrEmpty(costCentreName); }
    }

    /// <summary>
    /// Gets the SwitchCostCentreCommand for this cost center.
    /// </summary>
    public ICommand SwitchCostCentreCommand
    {
      get; private set;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CostCentreViewModel"/> class.
    /// </summary>
    /// <param name="resourceMembership">The resource membership with info about the cost center</param>
    /// <param name="switchCostCentreCommand">The internal Switch Cost CentreCommand</param>
    public CostCentreViewModel(ResourceMembership resourceMembership, ICommand switchCostCentreCommand)
      : base()
    {
      // The id is kept in internal form so it can identify this membership when the shared switch
      // command runs.
      resourceMembershipId = resourceMembership.Id.ToInternalIdentifier();
      SwitchCostCentreCommand = switchCostCentreCommand;

      if (resourceMembership.OrganizationalUnit != null)
        unitName = resourceMembership.OrganizationalUnit.Name;

      // The cost centre name is left null when the unit has no cost centre, which makes
      // HasCostCentre false while the unit name can still be shown.
      if (resourceMembership.OrganizationalUnit != null && resourceMembership.OrganizationalUnit.CostCentre != null)
        costCentreName = resourceMembership.OrganizationalUnit.CostCentre.Name;

      // The primary flag counts only when it is explicitly specified; an unspecified flag means
      // the row is not the home cost centre.
      isHome = resourceMembership.IsPrimarySpecified && resourceMembership.IsPrimary;
    }

    /// <summary>
    /// The name of the cost center
    /// </summary>
    private string costCentreName;

    /// <summary>
    /// The name of the assigned unit <see cref="unitName"/>
    /// </summary>
    private string unitName;

    /// <summary>
    /// State indicating if the cost centre is the homecost centre
    /// </summary>
    private bool isHome;
    
    /// <summary>
    /// The current resource membership id
    /// </summary>
    private Identifier resourceMembershipId;
  }
}
