/*
 * Backs a modal dialog that creates an organizational unit under a chosen parent. Show loads
 * subsidiary and cost-centre names in the background and then opens the window with this model as
 * its data context. Saving builds the unit from the bound fields and passes it to the
 * organizational unit service; after that call, UnitCreated is raised and the window is closed.
 * The parent is preselected from the last unit reported by the shared view state, and the due date
 * is kept no earlier than the parent's creation time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using System.Linq;

namespace LanvoTo.Client.Advanced {
    public class NewOrganizationalUnitModel : ViewModel {

        /// <summary>
        /// Static, so it is shared by every instance: a dialog opened later still preselects the
        /// parent last reported by the view state, even if that report reached an earlier instance.
        /// </summary>
        static int? lastParentId;
        List<string> subsidiaries, costcentres;
        OrganizationalUnitSelectorModel units;
        OrganizationalUnitSelectorModelItem parentUnit;
        string subsidiary, costcentre, name;
        bool isAttest, isSelfAttest;
        Window window;

        public ICommand SaveCommand { get; private set; }
        public event EventHandler UnitCreated;

        /// <summary>
        /// Saving stays disabled until both a name and a subsidiary are set; cost centre, parent
        /// and due date may be empty.
        /// </summary>
        public NewOrganizationalUnitModel(ViewModel parent) : base(parent) {
            SaveCommand = new DelegateCommand(OnSave, 
                () => !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(subsidiary));

            units = new OrganizationalUnitSelectorModel(this, true);
            // The minimum due date depends on the selected parent, so moving the current item of
            // the unit tree must re-evaluate it.
            CollectionViewSource.GetDefaultView(units).CurrentChanged += OnCollectionViewCurrentChanged;

            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(OnOrganizationalUnitChanged);
            TrySelectLastParent();
        }

        void OnOrganizationalUnitChanged(object sender, ViewStateChangedEventArgs<SelectedOrganizationalUnit> args) {
            lastParentId = args.NewValue.Id;
            TrySelectLastParent();
        }

        /// <summary>
        /// Builds a placeholder item holding only the remembered id and assigns it through the
        /// OrganizationalUnit setter, which also expands the tree to it; with no remembered id the
        /// current selection is left as it is.
        /// </summary>
        void TrySelectLastParent() {
            if (lastParentId.HasValue) {
                OrganizationalUnit = new OrganizationalUnitSelectorModelItem(this, 
                        new OrganizationalUnit() {
                            Id = ModelExtensions.ToIdentifierArray(lastParentId.Value)
                        }, true);
            }
        }

        void OnCollectionViewCurrentChanged(object sender, EventArgs args) {
            RaisePropertyChangedEvent("MinimumDueDate");
            // If the parent was created after the chosen due date, the due date is moved up to
            // that creation time. A due date still at DateTime.MinValue is raised the same way
            // whenever the parent has a creation time.
            if (MinimumDueDate > DueDate) {
                DueDate = MinimumDueDate;
            }
        }

        void OnSave() {
            // With no parent selected, the unit is created with a null parent identifier.
            Identifier parent = OrganizationalUnit != null ? OrganizationalUnit.GetOrganizationalUnit().Id.ToInternalIdentifier() : null;
            // Each Specified companion is set to true so the attest flags count as provided even
            // when false; the cost centre is left out entirely when none is selected.
            OrganizationalUnit newUnit = new OrganizationalUnit() {
                Name = name,
                IsAttestUnit = isAttest,
                IsAttestUnitSpecified = true,
                IsSelfAttestUnit = isSelfAttest,
                IsSelfAttestUnitSpecified = true,
                Subsidiary = new Subsidiary() {
                    Name = subsidiary
                },
                CostCentre = !string.IsNullOrEmpty(costcentre) ? new CostCentre() { Name = costcentre } : null
            };
            // OnOrganizationalUnitCreated is passed as the callback to run after the service call.
            DoAsyncWork(() => {
                BocifModel.Current.GetOrganizationalUnitService()
                    .CreateOrganizationalUnit(OrganizationIdentifier.Default, parent, newUnit, GetViewPeriod());
            }, OnOrganizationalUnitCreated);
        }

        void OnOrganizationalUnitCreated() {
            if (UnitCreated != null) {
                UnitCreated(this, EventArgs.Empty);
            }
            // Clearing the reference after closing keeps a repeated completion from closing the
            // same window twice.
            if (window != null) {
                window.Close();
                window = null;
            }
        }

        /// <summary>
        /// DateTime.MinValue marks "no due date chosen".
        /// </summary>
        DateTime dueDate = DateTime.MinValue;
        /// <summary>
        /// With a due date, the period starts at it and the first flag is true; otherwise it starts
        /// at DateTime.MinValue with that flag false. Both periods end at DateTime.MaxValue.
        /// </summary>
        ViewPeriod GetViewPeriod() {
            if (dueDate != DateTime.MinValue) {
                return new ViewPeriod(dueDate, true, DateTime.MaxValue, false);
            } else {
                return new ViewPeriod(DateTime.MinValue, false, DateTime.MaxValue, false);
            }
        }

        /// <summary>
        /// ShowDialog blocks until the window is closed, either by the user or by
        /// OnOrganizationalUnitCreated.
        /// </summary>
        public void Show() {
            RefreshSubsidiaries();
            RefreshCostCentres();
            window = new NewOrganizationalUnitWindow();
            window.DataContext = this;
            window.ShowDialog();
        }

        void RefreshSubsidiaries() {
            // Setting the list to null first clears the old items while the request is pending;
            // the selected subsidiary itself is kept.
            Subsidiaries = null;
            DoAsyncWork(
                () => BocifModel.Current.GetSubsidiaryService()
                    .GetSubsidiaries(OrganizationIdentifier.Default, null, ViewPeriod.Now),
                subsidiaries => Subsidiaries = subsidiaries.Select(s => s.Name).ToList()
            );
        }

        void RefreshCostCentres() {
            CostCentres = null;
            DoAsyncWork(
                () => BocifModel.Current.CostCentre.GetAll(),
                cs => CostCentres = cs.Select(c => c.Name).ToList()
            );
        }

        public OrganizationalUnitSelectorModel OrganizationalUnits { 
            get { 
                return units; 
            } 
        }

        public OrganizationalUnitSelectorModelItem OrganizationalUnit {
            get {
                return parentUnit;
            }
            set {
                parentUnit = value;
                RaisePropertyChangedEvent("OrganizationalUnit", "MinimumDueDate");
                units.ExpandTo(value);
            }
        }

        public List<string> Subsidiaries {
            get {
                return subsidiaries;
            }
            set {
                subsidiaries = value;
                RaisePropertyChangedEvent("Subsidiaries");
                // Selects the first entry only when nothing is selected yet. For example, a loaded
                // list "A", "B" selects "A", while an existing selection "B" is kept. This also
                // fills the subsidiary the save command requires whenever the list is not empty.
                if (value != null && value.Count > 0 && string.IsNullOrEmpty(SelectedSubsidiary)) {
                    SelectedSubsidiary = value[0];
                }
            }
        }

        public string SelectedSubsidiary {
            get {
                return subsidiary;
            }
            set {
                subsidiary = value;
                RaisePropertyChangedEvent("SelectedSubsidiary");
            }
        }

        public List<string> CostCentres {
            get {
                return costcentres;
            }
            set {
                costcentres = value;
                RaisePropertyChangedEvent("CostCentres");
                // Because the first cost centre is selected by default, a cost centre is sent
                // whenever any exist.
                if (value != null && value.Count > 0 && string.IsNullOrEmpty(SelectedCostCentre)) {
                    SelectedCostCentre = value[0];
                }
            }
        }

        public string SelectedCostCentre {
            get {
                return costcentre;
            }
            set {
                costcentre = value;
                RaisePropertyChangedEvent("SelectedCostCentre");
            }
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        public DateTime DueDate {
            get {
                return dueDate;
            }
            set {
                dueDate = value;
                RaisePropertyChangedEvent("DueDate");
            }
        }

        /// <summary>
        /// DateTime.MinValue means no lower bound; it is returned when no parent is selected or the
        /// parent has no creation time.
        /// </summary>
        public DateTime MinimumDueDate {
            get {
                if (OrganizationalUnit == null) {
                    return DateTime.MinValue;
                }
                if (OrganizationalUnit.Created == null) {
                    return DateTime.MinValue;
                }
                return OrganizationalUnit.Created.GetValueOrDefault();
            }
        }

        public bool IsAttest {
            get {
                return isAttest;
            }
            set {
                isAttest = value;
                RaisePropertyChangedEvent("IsAttest");
            }
        }

        public bool IsSelfAttest {
            get {
                return isSelfAttest;
            }
            set {
                isSelfAttest = value;
                RaisePropertyChangedEvent("IsSelfAttest");
            }
        }
    }
}
