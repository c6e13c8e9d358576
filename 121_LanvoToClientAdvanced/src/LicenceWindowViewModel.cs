/*
 * View model for the licence dialog, built the same way as the about dialog. Show opens a modal
 * LicenceWindow bound to this model, and OkCommand sets ShouldClose so the window closes. Message
 * formats the licensing figures of the first organization in the current model.
 */
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime;
using LanvoTo.WebTime.DataModels;
using System;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
	public class LicenceWindowViewModel : ViewModel
	{
		bool close;

		public ICommand OkCommand { get; private set; }
		public ICommand ShowCommand { get; private set; }

		public LicenceWindowViewModel( ViewModel parent ) : base( parent )
		{
			this.OkCommand = new DelegateCommand( () => { ShouldClose = true; } );
			this.ShowCommand = new DelegateCommand( Show );
		}

		public void Show()
		{
            // Cleared before each showing so the window does not react to a true left over from
            // the last OK.
            ShouldClose = false;
            new LicenceWindow
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

        }

        public bool ShouldClose
		{
			get { return close; }
			set
			{
				this.close = value;
				RaisePropertyChangedEvent("ShouldClose");
			}
		}

        public string Message
        {
            get
            {
                // Uses only the first organization's licensing data; First throws if there are no
                // organizations.
                var o = BocifModel.Current.Organizations.First().Licensing;
                return o.Customer + Environment.NewLine + "Max aktiva användare: " + o.EmployeeLimit + 
                    Environment.NewLine + "-----------------------" + Environment.NewLine
                    + "Aktiva användare: " + o.ActiveUsers + Environment.NewLine + "Inaktiva användare: " + o.InactiveUsers;

            }
        }
	}
}
