/*
 * Drives a LandeNia file export. The constructor binds the export, sets ExportType.LandeNia,
 * creates RunExportCommand and subscribes to status messages. Running the command requests all
 * projects in the view period, with their activities, transactions, accounts and employees,
 * through DoAsyncWork. The callback then copies the result into the export's Data and starts it.
 * Status messages accumulate in ExportStatus, and the overridden properties forward to the details
 * object.
 */
using System;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LandeNiaExport = LanvoTo.Export.File.LandeNiaExport;
using System.Windows.Input;
using System.Collections.Generic;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// View model for a Zalnebex standard file export; settings live on the
    /// LandeNiaExportDetails of the wrapped export, and progress messages collect in
    /// ExportStatus.
    /// </summary>
    public class LandeNiaExportViewModel : FileExportViewModel
    {
        private string _exportStatus = "";

        public LandeNiaExportViewModel(ViewModel parent, LandeNiaExport landeNiaExport)
            : base(parent)
        {
            FileExport = landeNiaExport;
            ExportType = LanvoTo.WebTime.Bocif.ExportType.LandeNia;
            RunExportCommand = new DelegateCommand(OnRunExport);
            landeNiaExport.ExportStatus += OnProjectExportStatus;
        }

        /// <summary>
        /// The include value is one string of pipe-separated relation paths naming the related data
        /// to load with each project; the statistics flag travels separately as an extra parameter.
        /// </summary>
        private void OnRunExport()
        {
            const string include = "activity/activityitem|" +
                                   "activity/accounttransaction/account|" +
                                   "activity/accounttransaction/resourcemembership/employment/employee";

            var parameters = new Dictionary<string, string>()
                                 {
                                     {"isStatisticsQuery", "true"}
                                 };

            // The null argument sits between the include list and the parameters;
            // OnGetProjectsComplete receives the Project array once the delegate has run.
            DoAsyncWork(() => BocifModel.Current.Project.GetAll(ViewPeriod, include, null, parameters),
                OnGetProjectsComplete);
        }

        /// <summary>
        /// All fetched projects are exported without filtering; the array becomes a list in Data,
        /// and RunExport is called only after that assignment.
        /// </summary>
        private void OnGetProjectsComplete(Project[] projects)
        {
            
            FileExport.Data = projects.ToList();
            ((LandeNiaExport)FileExport).RunExport();
            

        }

        private void OnProjectExportStatus(LanvoTo.Export.File.ExportStatusEventArgs obj)
        {
            // Each message, including the first, is preceded by a newline, because the initial
            // value is an empty string rather than null.
            if(ExportStatus != null)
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
            // Reads Name via the FileExport base type; the setter writes the same property through
            // FileExport without a cast.
            get { return ((LanvoTo.WebTime.Bocif.FileExport)(LandeNiaExport) FileExport).Name; }
            set
            {
                FileExport.Name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        public override string FileName
        {
            get { return ((LandeNiaExport) FileExport).LandeNiaExportDetails.FileName; }
            set
            {
                ((LandeNiaExport) FileExport).LandeNiaExportDetails.FileName = value;
                RaisePropertyChangedEvent("FileName");
            }
        }

        public override DateTime Start
        {
            get { return ((LandeNiaExport) FileExport).LandeNiaExportDetails.Start; }
            set
            {
                ((LandeNiaExport) FileExport).LandeNiaExportDetails.Start = value;
                RaisePropertyChangedEvent("Start");
            }
        }

        public override DateTime End
        {
            get { return ((LandeNiaExport) FileExport).LandeNiaExportDetails.End; }
            set
            {
                ((LandeNiaExport) FileExport).LandeNiaExportDetails.End = value;
                RaisePropertyChangedEvent("End");
            }
        }
    }
}
