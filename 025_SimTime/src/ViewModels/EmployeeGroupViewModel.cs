/*
 * Drives the employee-group screen. The constructor starts four DoAsyncWork calls, and each
 * callback fills one bindable list and raises its change event. The four lists are existing
 * employees, organisational units, contracts and planned schedules. The create command reads the
 * selected contract, schedule and unit plus StartDate and NumberOfEmployees. It sends that many
 * new employees to the server through Employees.Create and records them as a new EmployeeGroup.
 * Contracts, Schedules and OrganizationalUnits stay null until their callbacks run, and the create
 * command needs a contract and a schedule to be selected first.
 */
using M3.Presentation.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using SimTime.Framework;
using EmployeeGroup = SimTime.Framework.EmployeeGroup;

namespace SimTime.ViewModels
{
    class EmployeeGroupViewModel : ViewModel
    {
        private ObservableCollection<EmployeeGroup> _employeeGroups;
        private ObservableCollection<SimContract> _contracts;
        private ObservableCollection<SimSchedule> _schedules;
        private BocifModel _bocifModel;
        private DateTime _startDate;
        private int _numberOfEmployees;
        private ICommand _createEmployeeGroupCommand;
        private List<SimOrganizationalUnit> _organizationalUnits;

        public EmployeeGroupViewModel(ViewModel parent, BocifModel bocifModel)
        {
            ParentModel = parent;
            _bocifModel = bocifModel;

            _startDate = DateTime.Now;
            _numberOfEmployees = 10;
            // The command can run only while IsBusy is false.
            CreateEmployeeGroupCommand = new DelegateCommand(OnCreateEmployeeGroupCommand, () => !IsBusy);
            _employeeGroups = new ObservableCollection<EmployeeGroup>();
            LoadEmployeeGroupsFromServer();
            // The second delegate receives what the first returns, and the flattened tree replaces
            // any earlier list.
            DoAsyncWork(() => bocifModel.OrganizationalUnits.GetAll(), (ous) =>
            {
                _organizationalUnits = BuildUnitTree(ous);
                RaisePropertyChangedEvent("OrganizationalUnits");
            });

            DoAsyncWork(() => bocifModel.Contracts.GetAll(), (contracts) =>
            {
                _contracts = new ObservableCollection<SimContract>();
                foreach (var c in contracts)
                    _contracts.Add(new SimContract(c));
                RaisePropertyChangedEvent("Contracts");
            });

            DoAsyncWork(() => bocifModel.PlannedSchedules.GetAll(), (schedules) =>
            {
                _schedules = new ObservableCollection<SimSchedule>();
                foreach (var s in schedules)
                    _schedules.Add(new SimSchedule(s));
                RaisePropertyChangedEvent("Schedules");
            });
        }

        /// <summary>
        /// Flattens the unit hierarchy depth first, so each unit is followed at once by all of its
        /// descendants. Each label gets one "- " per element of the unit's Path. For example, a
        /// unit with a two-element Path named Sales becomes "- - Sales". A single flat list can
        /// then show the hierarchy by indentation.
        /// </summary>
        private List<SimOrganizationalUnit> BuildUnitTree(IEnumerable<OrganizationalUnit> ous)
        {
            List<SimOrganizationalUnit> units = new List<SimOrganizationalUnit>();
            foreach(var ou in ous) {
                string path = "";
                if(ou.Path.Length > 0) {
                    for (int i = 0; i < ou.Path.Length; i++ ) {
                        path += "- ";
                    }
                }

                units.Add(new SimOrganizationalUnit(ou) { Name = path + ou.Name});
                if (ou.SubUnits.Any())
                {
                    // The recursive call uses each sub-unit's own Path for its prefix, not the
                    // depth of the recursion.
                    units.AddRange(BuildUnitTree(ou.SubUnits));
                }
            }
            return units;
        }

        private void OnCreateEmployeeGroupCommand()
        {
            // A zero or negative count adds no group and makes no server calls.
            if (_numberOfEmployees <= 0)
                return;

            var employees = new List<Employee>();
            for (int i = 0; i < NumberOfEmployees; i++)
            {
                // The employee number is a 12-digit timestamp with the loop index appended, so
                // index 3 ends in "3". The same value is also used as the employment number.
                // Numbers stay distinct across runs only while the timestamps differ by at least a
                // second.
                string empId = DateTime.Now.ToString("yyMMddHHmmss") + i;
                var emp = new Employee
                {
                    EmployeeNumber = empId,
                    Name = new EmployeeName(DateTime.Today.ToString("mmss") + i, "", DateTime.Today.ToString("yyyyMMdd")),
                    Employments = new[]
                    {
                        new Employment
                        {
                            EmploymentNumber = empId,
                            Contract = new Contract() { Id = SelectedContract.Contract.Id},
                            ResourceMemberships = new[] {  
                                new ResourceMembership
                                {
                                    // If no unit is selected, the first unit in the flattened list
                                    // is used. That requires the unit load to have finished with
                                    // at least one unit, because First throws on an empty list.
                                    OrganizationalUnit = (SelectedOrganizationalUnit != null ? SelectedOrganizationalUnit.Unit : null) ?? _organizationalUnits.First().Unit,
                                    IsPrimary = true,
                                    IsPrimarySpecified = true,
                                    PlannedSchedule = new ResourcePlannedSchedule
                                    {
                                        Attendance = new ScheduleCollection
                                        {
                                            Item = GetShedule()
                                        },
                                        AttendanceSupplement = new ScheduleCollection
                                        {
                                            Item = new HourlySchedule()
                                        }
                                    }
                                }
                            }
                        }
                    }
                };

                // Each employee is created on the server inside the loop, one request at a time. A
                // failure partway leaves the earlier employees created, and no group is recorded
                // for them.
                _bocifModel.Employees.Create(emp, new ViewPeriod(_startDate, null));
                employees.Add(emp);
            }

            // The group is added only after every Create call has returned. Its names come from
            // the current selections, so SelectedContract and SelectedSchedule must be non-null.
            _employeeGroups.Add(new EmployeeGroup()
            {
                ContractName = SelectedContract.Name,
                ScheduleName = SelectedSchedule.Name,
                Employees = employees,
                StartDate = _startDate
            });
            RaisePropertyChangedEvent("EmployeeGroups");
        }

        /// <summary>
        /// Builds a fresh schedule object of the same concrete type as the selected one, carrying
        /// only its Id, so the employee refers to the existing schedule. A selection without an Id
        /// becomes a new HourlySchedule with no Id. Any other schedule type throws
        /// NotSupportedException.
        /// </summary>
        public PlannedSchedule GetShedule() {
            if (SelectedSchedule.PlannedSchedule.Id == null)
                return new HourlySchedule();
            
            if(SelectedSchedule.PlannedSchedule is LanvoTo.WebTime.Bocif.SeasonalSchedule)
                return new LanvoTo.WebTime.Bocif.SeasonalSchedule() { Id = SelectedSchedule.PlannedSchedule.Id };
            if (SelectedSchedule.PlannedSchedule is LanvoTo.WebTime.Bocif.HourlySchedule)
                return new LanvoTo.WebTime.Bocif.HourlySchedule() { Id = SelectedSchedule.PlannedSchedule.Id };
            if (SelectedSchedule.PlannedSchedule is LanvoTo.WebTime.Bocif.WeeklySchedule)
                return new LanvoTo.WebTime.Bocif.WeeklySchedule() { Id = SelectedSchedule.PlannedSchedule.Id };            
            
            throw new NotSupportedException();
        }

        private void LoadEmployeeGroupsFromServer()
        {
            // The expansion string asks the server to include each employee's contract and
            // planned-schedule memberships.
            DoAsyncWork(() => _bocifModel.Employees.GetAll("employment/contract|employment/resourcemembership/plannedschedule"),
                OnLoadEmployeeGroupsFromServer);
        }

        /// <summary>
        /// Puts every loaded employee into one group labelled "N/A", dated by the earliest Created
        /// value. An empty result makes First throw InvalidOperationException.
        /// </summary>
        private void OnLoadEmployeeGroupsFromServer(Employee[] employees)
        {
            var eg = new EmployeeGroup
            {
                ContractName = "N/A",
                Employees = employees.ToList(),
                ScheduleName = "N/A",
                StartDate = employees.OrderBy(o => o.Created).First().Created
            };
            _employeeGroups.Add(eg);
            RaisePropertyChangedEvent("EmployeeGroups");
        }

        public ObservableCollection<SimContract> Contracts
        {
            get { return _contracts; }
        }

        public ObservableCollection<SimSchedule> Schedules
        {
            get { return _schedules; }
        }

        public List<SimOrganizationalUnit> OrganizationalUnits
        {
            get { return _organizationalUnits; }
        }

        public SimContract SelectedContract { get; set; }
        public SimSchedule SelectedSchedule { get; set; }
        public SimOrganizationalUnit SelectedOrganizationalUnit { get; set; }

        public ObservableCollection<EmployeeGroup> EmployeeGroups
        {
            get { return _employeeGroups; }
        }

        
        /// <summary>
        /// Unlike the login settings, these setters raise no change event, so the UI reads the new
        /// value only when bound two-way.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
            }
        }

        public int NumberOfEmployees
        {
            get { return _numberOfEmployees; }
            set
            {
                _numberOfEmployees = value;                
            }
        }

        public ICommand CreateEmployeeGroupCommand
        {
            get
            {
                return _createEmployeeGroupCommand;
            }
            set
            {
                _createEmployeeGroupCommand = value;
            }
        }
    }
}
