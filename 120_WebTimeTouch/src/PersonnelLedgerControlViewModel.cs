/*
 * Lets an employee pick a workplace from the current personnel ledgers and register on it, and
 * shows where they are registered now. The constructor starts Refresh, which chains two background
 * calls. The first loads the ledgers for the current period and builds WorkPlaces. Its callback
 * then asks for the employee's latest registration, and that callback chooses SelectedWorkPlace
 * and fills _latestRegistration. Registering sends a new registration, repeats the same chain and
 * closes through the parent's cancel command. SimplePersonnelLedgerViewModel is the list item,
 * holding a ledger's identifier as a string beside its name.
 */
namespace WebTimeTouch
{
    #region using directives

    using System.Linq;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using M3.Presentation.ViewModel;
    using System.Windows.Input;
    using System.Collections.Generic;

    #endregion

    public class PersonnelLedgerControlViewModel : ViewModel
    {
        private string _employeeId;
        private PersonnelLedgerRegistration _latestRegistration;

        /// <summary>
        /// Refresh runs last, so the commands exist before the first load starts; CancelCommand is
        /// the parent's own command, so closing here closes through the parent.
        /// </summary>
        public PersonnelLedgerControlViewModel(TouchViewModel parent, string employeeId)
            : base(parent)
        {
            _employeeId = employeeId;
            RegisterWorkPlaceCommand = new DelegateCommand(OnRegisterWorkPlaceCommand);
            CancelCommand = parent.CancelPersonnelLedger;
            this.Refresh();
        }

        public List<SimplePersonnelLedgerViewModel> WorkPlaces { get; set; }
        public SimplePersonnelLedgerViewModel SelectedWorkPlace { get; set; }
        public string LatestRegistration
        {
            get
            {
                // Names no workplace if the registered ledger is absent from WorkPlaces; throws if
                // WorkPlaces is still unloaded.
                return _latestRegistration != null ?
                    "Du är registrerad på " + WorkPlaces.Where(o => o.Id == _latestRegistration.PersonnelLedgerId.Value).Select(o => o.Name).FirstOrDefault() :
                    "Du är ej registrerad på någon arbetsplats";
            }
        }

        public ICommand RegisterWorkPlaceCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        private void OnRegisterWorkPlaceCommand()
        {
            // With nothing selected no registration is sent and nothing is refreshed.
            if (this.SelectedWorkPlace == null)
                return;

            // The registration pairs this employee's identifier with the chosen workplace's string
            // Id, each wrapped in an Identifier with an empty first argument.
            var pers = new PersonnelLedgerRegistration()
            {
                Employee = new Employee()
                {
                    Id = new Identifier[] { new Identifier("", this._employeeId) },
                },
                PersonnelLedgerId = new Identifier("", this.SelectedWorkPlace.Id)
            };

            // Refresh and the confirmation run after the server call finishes.
            DoAsyncWork(() => { BocifModel.Current.PersonnelLedgerRegistration.Create(pers); }, () =>
            {
                Refresh();
                CancelCommand.Execute(null);
                ((TouchViewModel)ParentModel).SetState(TouchViewState.SubmitRegistration, "Registrering utförd");
            });
        }

        private void Refresh()
        {
            DoAsyncWork(() => BocifModel.Current.PersonnelLedger.GetAll(ViewPeriod.Now), onGetPersonnelLedgersComplete);
        }

        private void onGetPersonnelLedgersComplete(PersonnelLedger[] personnelLedgers)
        {
            // An empty or missing result returns early: WorkPlaces keeps its previous value, which
            // is null before any successful load, and no registration lookup starts.
            if (personnelLedgers == null || !personnelLedgers.Any())
                return;

            WorkPlaces = personnelLedgers.Select(o => new SimplePersonnelLedgerViewModel(this, o)).ToList();
            RaisePropertyChangedEvent("WorkPlaces");

            // The parameters ask the registration query for only this employee's latest
            // registration.
            var parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("getlatest", "true");
            parameters.Add("empId", _employeeId);

            DoAsyncWork(() => BocifModel.Current.PersonnelLedgerRegistration.GetAll(ViewPeriod.UntilNow, null, parameters),
                onGetPersonnelLedgerRegComplete);
        }

        private void onGetPersonnelLedgerRegComplete(PersonnelLedgerRegistration[] regs)
        {
            if (regs == null || !regs.Any())
            {
                // WorkPlaces is never empty here, because this callback is only scheduled after a
                // non-empty ledger list has been built.
                SelectedWorkPlace = WorkPlaces.First();
            }
            else
            {
                _latestRegistration = regs.First();
                // Nothing is selected when the latest registration points at a workplace that the
                // current list does not contain.
                SelectedWorkPlace = this.WorkPlaces.FirstOrDefault(o => o.Id == regs.First().PersonnelLedgerId.Value);
            }

            RaisePropertyChangedEvent("SelectedWorkPlace", "LatestRegistration");
        }

        
    }

    public class SimplePersonnelLedgerViewModel : ViewModel
    {
        public SimplePersonnelLedgerViewModel(ViewModel parent, PersonnelLedger personnelLedger)
            : base(parent)
        {
            // The internal integer is stored as text so it can be compared with identifier values;
            // for example, internal id 42 becomes "42", the same string a registration made here
            // is built from.
            this.Id = personnelLedger.Id.ToInternalInt().Value.ToString();
            this.Name = personnelLedger.Name;
        }

        /// <summary>
        /// Returns Name, so a list control shows the workplace name when it has no item template.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        public string Id { get; set; }
        public string Name { get; set; }
    }
}
