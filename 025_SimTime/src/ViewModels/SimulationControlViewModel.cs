/*
 * Keeps the list of simulations and opens a SimulationWindow for each one. The new command creates
 * a SimulationViewModel with this model as its parent and adds it to the list. It then shows a
 * window bound to that model. The open command shows another window for SelectedSimulation, so one
 * simulation can be open in several windows. Both commands can run only while IsBusy is false.
 */
using M3.Presentation.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SimTime.ViewModels
{
    internal class SimulationControlViewModel : ViewModel
    {
        private ObservableCollection<SimulationViewModel> _simulationViewModels;
        private ICommand _newSimulationCommand;
        private ICommand _openSimulationCommand;
        

        public SimulationControlViewModel(ViewModel parent)
        {
            ParentModel = parent;            
            _newSimulationCommand = new DelegateCommand(OnNewSimulationCommand, () => !IsBusy);
            _openSimulationCommand = new DelegateCommand(OnOpenSimulationCommand, () => !IsBusy);
            _simulationViewModels = new ObservableCollection<SimulationViewModel>();
        }

        public void AddSimulation(SimulationViewModel simulation)
        {
            _simulationViewModels.Add(simulation);
            RaisePropertyChangedEvent("SimulationViewModels");
        }

        private void OnOpenSimulationCommand()
        {
            var win = new SimulationWindow();
            // If nothing is selected, the window opens with a null DataContext.
            win.DataContext = SelectedSimulation;
            win.Show();
        }

        private void OnNewSimulationCommand()
        {
            var simulation = new SimulationViewModel(this);
            
            AddSimulation(simulation);

            var win = new SimulationWindow();            
            win.DataContext = simulation;
            win.Show();
        }

        public ObservableCollection<SimulationViewModel> SimulationViewModels
        {
            get { return _simulationViewModels; }
        }

        public ICommand NewSimulationCommand
        {
            get { return _newSimulationCommand; }
        }

        public ICommand OpenSimulationCommand
        {
            get { return _openSimulationCommand; }
        }


        public SimulationViewModel SelectedSimulation { get; set; }
    }
}
