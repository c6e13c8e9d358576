/*
 * Wraps a LogonViewModel created with this model as its parent. IsConnected reports whether a
 * current BocifModel exists, checked again on every read.
 */
using M3.Presentation.ViewModel;
using LanvoTo.WebTime;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class LogonWindowModel : ViewModel
    {
        LogonViewModel logonModel;

        public LogonWindowModel(ViewModel parent) : base(null)
        {
            logonModel = new LogonViewModel(this);
        }

        public bool IsConnected
        {
            get { return BocifModel.Current != null; }
        }

        public LogonViewModel LogonModel
        {
            get { return logonModel; }
        }
    }
}
