/*
 * Runs a Scala file export from the client. The constructor binds the export, tags it as
 * ExportType.Scala, creates RunExportCommand and hooks the export's status event. The command
 * loads the period's projects through DoAsyncWork, using the same include paths and statistics
 * parameter as the LandeNia export. The completion callback narrows the projects, stores them as
 * Data and calls RunExport. Status messages are joined into ExportStatus line by line, and
 * FileName, Start and End forward to ScalaExportDetails with a change notification each.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using ScalaExport = LanvoTo.Export.File.ScalaExport;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.Client.Advanced
{
    public class ScalaFileExportViewModel : FileExportViewModel
    {
        private string _exportStatus = "";

        public ScalaFileExportViewModel(ViewModel parent, ScalaExport scalaExport)
            : base(parent)
        {
            FileExport = scalaExport;
            ExportType = LanvoTo.WebTime.Bocif.ExportType.Scala;
            RunExportCommand = new DelegateCommand(OnRunExport);
            scalaExport.ExportStatus += OnProjectExportStatus;
        }

        /// <summary>
        /// Three relation paths are joined by pipes: activity items, transaction accounts, and the
        /// employee reached through resource membership and employment.
        /// </summary>
        private void OnRunExport()
        {
            const string include = "activity/activityitem|" +
                                   "activity/accounttransaction/account|" +
                                   "activity/accounttransaction/resourcemembership/employment/employee";

            var parameters = new Dictionary<string,string>()
                                 {
                                     {"isStatisticsQuery", "true"}
                                 };
           
            // Only ViewPeriod bounds the fetch; the export's own Start and End settings are not
            // passed here.
            DoAsyncWork(() => BocifModel.Current.Project.GetAll(ViewPeriod, include, null, parameters),
                OnGetProjectsComplete);
        }

        /// <summary>
        /// An empty array gives an empty Data list, and RunExport is still called.
        /// </summary>
        private void OnGetProjectsComplete(Project[] projects)
        {
            
            // Only projects whose first activity, or an activity below it, has transactions are
            // exported.
            FileExport.Data = projects.Where(ScalaExport.ProjectContainsTransactions).ToList();
            ((ScalaExport) FileExport).RunExport();
            

        }

        private void OnProjectExportStatus(LanvoTo.Export.File.ExportStatusEventArgs obj)
        {
            // With ExportStatus at "" and a message "Done", the result is a newline followed by
            // "Done"; a second message adds another newline and its own text.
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
            get { return ((LanvoTo.WebTime.Bocif.FileExport)(ScalaExport) FileExport).Name; }
            set
            {
                FileExport.Name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        /// <summary>
        /// Setting FileName changes the wrapped export's details at once; the view model keeps no
        /// copy of its own.
        /// </summary>
        public override string FileName
        {
            get { return ((ScalaExport) FileExport).ScalaExportDetails.FileName; }
            set
            {
                ((ScalaExport) FileExport).ScalaExportDetails.FileName = value;
                RaisePropertyChangedEvent("FileName");
            }
        }

        public override DateTime Start
        {
            get { return ((ScalaExport) FileExport).ScalaExportDetails.Start; }
            set
            {
                ((ScalaExport) FileExport).ScalaExportDetails.Start = value;
                RaisePropertyChangedEvent("Start");
            }
        }

        public override DateTime End
        {
            get { return ((ScalaExport) FileExport).ScalaExportDetails.End; }
            set
            {
                ((ScalaExport) FileExport).ScalaExportDetails.End = value;
                RaisePropertyChangedEvent("End");
            }
        }
    }
}
