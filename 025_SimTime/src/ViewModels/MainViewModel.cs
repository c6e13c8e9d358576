/*
 * Root view model that builds the single simulation-control view model and passes itself in as
 * that model's parent.
 */
using M3.Presentation.ViewModel;

namespace SimTime.ViewModels
{
    class MainViewModel : ViewModel
    {
        private SimulationControlViewModel _simulationControlViewModel;

        public MainViewModel()
        {
            _simulationControlViewModel = new SimulationControlViewModel(this);
        }

        public SimulationControlViewModel SimulationControlViewModel
        {
            get { return _simulationControlViewModel; }
        }
    }
}
