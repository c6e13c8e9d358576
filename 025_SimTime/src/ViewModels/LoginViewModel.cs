/*
 * Holds the connection form for the server and a status text for the UI. The connect command
 * builds a BocifModel from the entered username, password and server URI using HMAC-SHA256
 * identification. The completion callback then either marks the session online and asks the parent
 * to load the employee-group screen, or shows a failure status. The parent is expected to be a
 * SimulationViewModel.
 */
using M3.Presentation.ViewModel;
using System;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace SimTime.ViewModels
{
    class LoginViewModel : ViewModel
    {
        private string _username;
        private string _password;
        private string _serverUri;
        private string _status;

        private BocifModel _bocifModel;
        private ICommand _connectCommand;

        public LoginViewModel(ViewModel parent)
        {
            ParentModel = parent;
            _connectCommand = new DelegateCommand(OnConnectCommand, () => !IsBusy);

            _status = "Offline";
            _username = "testuser";
            _password = "<password>";
            _serverUri = "http://localhost:10003/webtime/rest/";
        }

        private void OnConnectCommand()
        {
            DoAsyncWork(() => {
                _status = "Ansluter..";
                // A malformed ServerUri makes the Uri constructor throw here, and _bocifModel then
                // stays as it was.
                _bocifModel = BocifModel.Create(new BocifModelSettings { 
                    IdentificationType = IdentificationType.HmacSha256,
                    Username = _username, 
                    Password = _password, 
                    Uri = new Uri(_serverUri) });
            },
            OnConnected);
        }

        /// <summary>
        /// Success is judged only by _bocifModel being non-null, so an earlier successful
        /// connection keeps a later failed attempt reported as online.
        /// </summary>
        private void OnConnected() 
        {
            if(_bocifModel != null) {
                _status = "Online";
                (ParentModel as SimulationViewModel).LoadEmployeeGroupViewModel();                
            }else{
                _status = "Anslutning misslyckades";
            }   
            RaisePropertyChangedEvent("Status");
        }

        public ICommand ConnectCommand
        {
            get { return _connectCommand; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value;
            RaisePropertyChangedEvent("Status");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                RaisePropertyChangedEvent("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChangedEvent("Password");
            }
        }

        public string ServerUri
        {
            get { return _serverUri; }
            set
            {
                _serverUri = value;
                RaisePropertyChangedEvent("Uri");
            }
        }

        public BocifModel BocifModel
        {
            get { return _bocifModel; }
        }

    }
}
