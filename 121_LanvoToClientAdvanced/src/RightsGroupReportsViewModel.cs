/*
 * Builds a menu of rights groups with a report action. OnRefresh clears Items and loads all rights
 * groups; the callback adds one RightsGroupItem per group sorted by name, then a separator and a
 * menu item bound to GetRightsGroupReportCommand. Running that command joins the selected group
 * names into a parameter and shows the rightsgroup report.
 */
namespace LanvoTo.Client.Advanced {
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.ViewModels;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class RightsGroupReportsViewModel : ViewModel {

        /// <summary>
        /// Holds mixed content: RightsGroupItem entries plus WPF Separator and MenuItem controls.
        /// </summary>
        private ObservableCollection<Object> _items;

        public RightsGroupReportsViewModel(ViewModel parent) {
            this.ParentModel = parent;

            this.GetRightsGroupReportCommand = new DelegateCommand(OnGetRightsGroupReportCommand);
            OnRefresh();
        }

        public ICommand GetRightsGroupReportCommand { get; private set; }
        
        /// <summary>
        /// Read by the report command; the loader creates every item unselected.
        /// </summary>
        public class RightsGroupItem {

            public bool IsSelected { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Created on first read so OnRefresh can clear it before any load; setting it replaces the
        /// list and notifies.
        /// </summary>
        public ObservableCollection<Object> Items {
            get {
                if (_items == null) {
                    _items = new ObservableCollection<Object>();
                }
                return _items;
            }
            set {
                _items = value;
                RaisePropertyChangedEvent("Items");
            }
        }

        private void OnGetRightsGroupReportCommand() {

            string parameter = string.Empty;

            // Example: with A and B selected the text grows rg=, rg=A,, rg=A,B, and trimming the
            // trailing comma gives rg=A,B; with nothing selected it stays empty.
            if (_items.Any(o => o is RightsGroupItem && ((RightsGroupItem)o).IsSelected)) {

                parameter = "rg=";
                foreach (RightsGroupItem item in _items.Where(o => o is RightsGroupItem && ((RightsGroupItem)o).IsSelected)) {

                    parameter += item.Name + ",";
                }
                parameter = parameter.TrimEnd(new char[] { ',' });
            }

            // The report result goes straight to ReportHelper.ShowReport.
            DoAsyncWork(() => BocifModel.Current.GetReportService().GetReport(OrganizationIdentifier.Default, "rightsgroup", parameter, ViewPeriod.Now), ReportHelper.ShowReport);

        }

        private void OnRefresh() {
            
            Items.Clear();

            // Uses ViewPeriod.Always here, while the report call uses ViewPeriod.Now.
            DoAsyncWork(() => BocifModel.Current.GetRightsGroupService().GetRightsGroups(OrganizationIdentifier.Default, ViewPeriod.Always), OnRightsGroupsLoaded);
        }

        private void OnRightsGroupsLoaded(RightsGroup[] groups) {
            // A null result adds nothing, not even the report menu item.
            if (groups != null) {

                foreach (RightsGroup group in groups.OrderBy(g => g.Name)) {

                    Items.Add(new RightsGroupItem {
                        
                        IsSelected = false,
                        Name = group.Name

                    });

                }
                
                Items.Add(new Separator());

                Items.Add(new MenuItem {
                    Header = "Hämta rapport",
                    Command = this.GetRightsGroupReportCommand
                });

            }
        }
    }
}
