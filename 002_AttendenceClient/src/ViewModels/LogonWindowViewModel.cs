/*
 * Holds one lazily created logon window view model, which wraps a LogonViewModel parented to
 * itself and reports a connection whenever BocifModel.Current is set.
 */
#region

using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using System.Resources;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.ViewModels;
using System.Windows;

#endregion

namespace AttendenceClient.ViewModels
{
public class LogonWindowViewModel : ViewModel
{
    /// <summary>
    /// The parent argument is not used; the base always receives null.
    /// </summary>
    public LogonWindowViewModel(ViewModel parent) : base(null)
    {
        logonModel = new LogonViewModel(this);
    }

    public bool IsConnected
    {
      get
      {
          return BocifModel.Current != null;
      }
    }

    public LogonViewModel LogonModel
      {
          get
          {
              return logonModel;
          }
      }

    #region Public Static Methods

    public static LogonWindowViewModel Instance
    {
      get
      {
        // The instance is built on first access and then reused.
        if (_instance == null)
        {
            _instance = new LogonWindowViewModel(null);
        }
      return _instance;
      }
    }

      #endregion

    #region Instance Variables

      LogonViewModel logonModel;
      static LogonWindowViewModel _instance;


      #endregion

    }
}
