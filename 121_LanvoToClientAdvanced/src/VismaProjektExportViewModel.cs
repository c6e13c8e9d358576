/*
 * Configures and runs a Visma Projekt file export. The constructor binds the export, sets
 * ExportType.VismaProjekt, creates RunExportCommand and subscribes to status messages. The command
 * requests the view period's projects, with their activities, transactions, accounts and
 * employees, through DoAsyncWork. The callback hands the whole array to the export as Data before
 * calling RunExport. Status messages build up in ExportStatus. Besides the file name and period,
 * the export carries a company name and registration number, all stored on
 * VismaProjektExportDetails.
 */
using System;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using System.Linq;
using System.Collections.Generic;
using VismaProjektExport = LanvoTo.Export.File.VismaProjektExport;

namespace LanvoTo.Client.Advanced
{
    public class VismaProjektExportViewModel : FileExportViewModel
    {
        private string _exportStatus = "";

        public VismaProjektExportViewModel(ViewModel parent, VismaProjektExport vismaProjektExport)
            : base(parent)
        {
            FileExport = vismaProjektExport;
            ExportType = LanvoTo.WebTime.Bocif.ExportType.VismaProjekt;
            RunExportCommand = new DelegateCommand(OnRunExport);
            vismaProjektExport.ExportStatus += OnProjectExportStatus;
        }

        private void OnRunExport()
        {
            
            // Unlike the Zalnebex and Scala exports, the employee path ends with ";details=true",
            // so the server is asked for employee details as well.
            const string include = "activity/activityitem|" +
                                   "activity/accounttransaction/account|" +
                                   "activity/accounttransaction/resourcemembership/employment/employee;details=true";

            // isStatisticsQuery is sent as the string "true" among the extra parameters, alongside
            // the include paths.
            var parameters = new Dictionary<string,string>()
                                 {
                                     {"isStatisticsQuery", "true"}
                                 };
           
            // The fetch runs inside DoAsyncWork, and OnGetProjectsComplete receives its Project
            // array.
            DoAsyncWork(() => BocifModel.Current.Project.GetAll(ViewPeriod, include, null, parameters),
                OnGetProjectsComplete);
        }

        /// <summary>
        /// Unlike the Scala export, no filter is applied here; every fetched project becomes Data.
        /// </summary>
        private void OnGetProjectsComplete(Project[] projects)
        {
            FileExport.Data = projects.ToList();
            ((VismaProjektExport) FileExport).RunExport();
        }

        private void OnProjectExportStatus(LanvoTo.Export.File.ExportStatusEventArgs obj)
        {
            // Messages are only ever appended, so ExportStatus keeps growing across runs until
            // something assigns it a new value.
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
            get { return ((LanvoTo.WebTime.Bocif.FileExport)(VismaProjektExport) FileExport).Name; }
            set
            {
                FileExport.Name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        public override string FileName
        {
            // FileName is held on the details object, so the value lives with the export rather
            // than with the view model.
            get { return ((VismaProjektExport) FileExport).VismaProjektExportDetails.FileName; }
            set
            {
                ((VismaProjektExport) FileExport).VismaProjektExportDetails.FileName = value;
                RaisePropertyChangedEvent("FileName");
            }
        }

        public override DateTime Start
        {
            get { return ((VismaProjektExport) FileExport).VismaProjektExportDetails.Start; }
            set
            {
                ((VismaProjektExport) FileExport).VismaProjektExportDetails.Start = value;
                RaisePropertyChangedEvent("Start");
            }
        }

        public override DateTime End
        {
            get { return ((VismaProjektExport) FileExport).VismaProjektExportDetails.End; }
            set
            {
                ((VismaProjektExport) FileExport).VismaProjektExportDetails.End = value;
                RaisePropertyChangedEvent("End");
            }
        }

        /// <summary>
        /// The company fields are not overrides; they exist only on this view model and write
        /// straight into VismaProjektExportDetails.
        /// </summary>
        public string CompanyName
        {
            get { return ((VismaProjektExport)FileExport).VismaProjektExportDetails.CompanyName; }
            set
            {
                ((VismaProjektExport)FileExport).VismaProjektExportDetails.CompanyName = value;
                RaisePropertyChangedEvent("CompanyName");
            }
        }

        /// <summary>
        /// The registration number is stored as a string, so it is kept exactly as entered,
        /// formatting included.
        /// </summary>
        public string CompanyRegistrationNumber
        {
            get { return ((VismaProjektExport)FileExport).VismaProjektExportDetails.CompanyRegistrationNumber; }
            set
            {
                ((VismaProjektExport)FileExport).VismaProjektExportDetails.CompanyRegistrationNumber = value;
                RaisePropertyChangedEvent("CompanyRegistrationNumber");
            }
        }
    }
}
