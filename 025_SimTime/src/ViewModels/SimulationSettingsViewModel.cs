/*
 * Holds the simulation options as bindable properties, each of which raises its own change event
 * when set. The defaults are on-schedule registration enabled and automatic attestation of working
 * hours enabled. Five admin workers and a random registration offset of 60 are also preset. The
 * unit of the offset is not fixed here. None of the setters validates its value, so negative
 * counts or offsets are stored as given.
 */
using M3.Presentation.ViewModel;

namespace SimTime.ViewModels
{
    class SimulationSettingsViewModel : ViewModel
    {
        private bool _registerOnSchedule;
        private int _randomRegistrationOffset;
        private bool _autoAttestWorkingHours;
        private int _numberOfAdminWorkers;
        
        public SimulationSettingsViewModel(ViewModel parent)
        {
            ParentModel = parent;
            _registerOnSchedule = true;
            _autoAttestWorkingHours = true;
            _numberOfAdminWorkers = 5;
            _randomRegistrationOffset = 60;
        }

        public bool RegisterOnSchedule
        {
            get { return _registerOnSchedule; }
            set
            {
                _registerOnSchedule = value;
                RaisePropertyChangedEvent("RegisterOnSchedule");
            }
        }

        public int RandomRegistrationOffset
        {
            get { return _randomRegistrationOffset; }
            set
            {
                _randomRegistrationOffset = value;
                RaisePropertyChangedEvent("RandomRegistrationOffset");                            
            }
        }

        public bool AutoAttestWorkingHours
        {
            get { return _autoAttestWorkingHours; }
            set
            {
                _autoAttestWorkingHours = value;
                RaisePropertyChangedEvent("AutoAttestWorkingHours");                                    
            }
        }

        public int NumberOfAdminWorkers
        {
            get { return _numberOfAdminWorkers; }
            set
            {
                _numberOfAdminWorkers = value;
                RaisePropertyChangedEvent("NumberOfAdminWorkers");                            
            }
        }
    }
}
