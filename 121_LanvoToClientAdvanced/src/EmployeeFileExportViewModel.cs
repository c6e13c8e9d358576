/*
 * Wraps an employee file export for the advanced client. The constructor stores the export, marks
 * its type as Employee, wires RunExportCommand and subscribes to the export's status messages.
 * Running the command loads all employees for the view period, hands them to the export as its
 * data and starts it, while each status message is appended to ExportStatus. The remaining
 * properties read and write the export's EmployeeExportDetails directly and raise a change
 * notification, so a bound view stays in step.
 */
using System;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using EmployeeExport = LanvoTo.Export.File.EmployeeExport;
using System.Linq;
using System.Collections.Generic;

namespace LanvoTo.Client.Advanced
{
    public class EmployeeFileExportViewModel : FileExportViewModel
    {
        private string _exportStatus = "";
        
        public EmployeeFileExportViewModel(ViewModel parent, EmployeeExport employeeExport)
            : base(parent)
        {
            FileExport = employeeExport;
            ExportType = LanvoTo.WebTime.Bocif.ExportType.Employee;
            RunExportCommand = new DelegateCommand(OnRunExport);
            // This subscription is what feeds ExportStatus; messages raised by the export reach
            // the view only through this handler.
            employeeExport.ExportStatus += OnEmployeeExportStatus;
        }

        /// <summary>
        /// Unlike the project exports, the fetch and RunExport are called directly here, not
        /// through DoAsyncWork.
        /// </summary>
        private void OnRunExport()
        {
            
            List<Employee> employees = BocifModel.Current.Employees.GetAll(base.ViewPeriod).ToList();
            // Data is assigned before RunExport, so the run has the freshly loaded list for the
            // current view period.
            FileExport.Data = employees;
            ((EmployeeExport)FileExport).RunExport();
        }

        private void OnEmployeeExportStatus(LanvoTo.Export.File.ExportStatusEventArgs obj)
        {
            // ExportStatus starts as an empty string, so even the first message is stored after a
            // leading newline: "" becomes NewLine followed by the message text.
            if (ExportStatus != null)
            {
                ExportStatus = ExportStatus + Environment.NewLine + obj.Message;
            }
        }

        public ICommand RunExportCommand { get; set; }

        public string ExportStatus
        {
            get { return _exportStatus; }
            set
            {
                _exportStatus = value;
                RaisePropertyChangedEvent("ExportStatus");
            }
        }


        public override string Name
        {
            // Name is read through the FileExport base type after the cast to EmployeeExport.
            get { return ((LanvoTo.WebTime.Bocif.FileExport)(EmployeeExport) FileExport).Name; }
            set
            {
                FileExport.Name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        public override string FileName
        {
            get { return ((EmployeeExport) FileExport).EmployeeExportDetails.FileName; }
            set
            {
                ((EmployeeExport) FileExport).EmployeeExportDetails.FileName = value;
                RaisePropertyChangedEvent("FileName");
            }
        }

        public override DateTime Start
        {
            get { return ((EmployeeExport) FileExport).EmployeeExportDetails.Start; }
            set
            {
                ((EmployeeExport) FileExport).EmployeeExportDetails.Start = value;
                RaisePropertyChangedEvent("Start");
            }
        }

        public override DateTime End
        {
            get { return ((EmployeeExport) FileExport).EmployeeExportDetails.End; }
            set
            {
                ((EmployeeExport) FileExport).EmployeeExportDetails.End = value;
                RaisePropertyChangedEvent("End");
            }
        }

		/// <summary>
		/// Test is not an override, so it is only reachable through this view model type; it passes
		/// straight through to EmployeeExportDetails.Test.
		/// </summary>
		public string Test
		{
			get { return ((EmployeeExport)FileExport).EmployeeExportDetails.Test; }
			set
			{
				((EmployeeExport)FileExport).EmployeeExportDetails.Test = value;
				RaisePropertyChangedEvent("Test");
			}
		}
    }
}
