/*
 * Base view model for one file export, plus two factories that pick the subclass for an
 * ExportType. FromFileExport wraps an existing FileExport in the matching export object.
 * FromFileExportType creates a fresh export named "Ny export" whose start and end are both the
 * current time. Both factories handle Employee, Scala, LandeNia and VismaProjekt and throw
 * ArgumentOutOfRangeException for any other type.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using PRITANEX.Localization;
    using M3.Presentation.ViewModel;
    using LanvoTo.Export.File;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;

    public class FileExportViewModel : ViewModel
    {
        private ExportType _exportType;

        public FileExportViewModel(ViewModel parent): base (parent)
        {
            
        }

        public static FileExportViewModel FromFileExport(ViewModel parent, FileExport fileExport)
        {
            // The returned subclass depends only on the stored Type, so the fetched data decides
            // which editor is shown.
            switch (fileExport.Type)
            {
                case ExportType.Employee:
                    return new EmployeeFileExportViewModel(parent, new EmployeeExport(fileExport));
                case ExportType.Scala:
                    return new ScalaFileExportViewModel(parent, new ScalaExport(fileExport));
                case ExportType.LandeNia:
                    return new LandeNiaExportViewModel(parent, new LandeNiaExport(fileExport));
                case ExportType.VismaProjekt:
                    return new VismaProjektExportViewModel(parent, new VismaProjektExport(fileExport));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static FileExportViewModel FromFileExportType(ViewModel parent, ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.Employee:
                    // Start and end are both DateTime.Now, which gives an empty range until the
                    // user edits it.
                    return new EmployeeFileExportViewModel(parent, new EmployeeExport("Ny export", DateTime.Now, DateTime.Now));
                case ExportType.Scala:
                    return new ScalaFileExportViewModel(parent, new ScalaExport("Ny export", DateTime.Now, DateTime.Now));
                case ExportType.LandeNia:
                    return new LandeNiaExportViewModel(parent, new LandeNiaExport("Ny export", DateTime.Now, DateTime.Now));
                case ExportType.VismaProjekt:
                    return new VismaProjektExportViewModel(parent, new VismaProjektExport("Ny export", DateTime.Now, DateTime.Now));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region Public Properties

        public ExportType ExportType
        {
            get
            {
                return _exportType;
            }
            set
            {
                _exportType = value;
                // Raises a change event on every set, even when the value is unchanged.
                RaisePropertyChangedEvent("ExportType");
            }
        }
        
        public ViewPeriod ViewPeriod
        {
            get
            {
                // The period's end is one day after End: with Start 1 Mar 00:00 and End 31 Mar
                // 00:00 the period runs to 1 Apr 00:00.
                return new ViewPeriod(Start, End.AddDays(1));
            }
        }
        
        /// <summary>
        /// A plain property with no change notification.
        /// </summary>
        public FileExport FileExport { get; set; }

        /// <summary>
        /// Virtual so subclasses can map these values onto their own export objects.
        /// </summary>
        public virtual String FileName { get; set; }
    
        public virtual String Name { get; set; }

        public virtual DateTime Start { get; set; }
       
        public virtual DateTime End { get; set; }

        #endregion
    }

}
