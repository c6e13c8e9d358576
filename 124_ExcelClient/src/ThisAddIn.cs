using Microsoft.Office.Interop.Excel;
using LanvoTo.WebTime.DataModels;

namespace ExcelClient
{
    /// <summary>
    /// The add-in: Excel creates it with its application when it loads the add-in, and hands the automation object
    /// it returns to the scripts that call it.
    /// </summary>
    public partial class ThisAddIn
    {
        private WebTimeAutomation automation;

        public ThisAddIn(Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        public Application Application { get; private set; }

        /// <summary>The sheet a list is shown in.</summary>
        public Worksheet CurrentSheet
        {
            get { return (Worksheet)Application.ActiveSheet; }
        }

        /// <summary>The list shown last; saving writes its changes back.</summary>
        public IWebTimeExcelList List { get; set; }

        public BocifModel BocifModel { get; set; }

        public object RequestComAddInAutomationService()
        {
            return automation ?? (automation = new WebTimeAutomation(this));
        }
    }

    public partial class WebTimeAutomation
    {
        private readonly ThisAddIn addin;
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn;

        internal static readonly Microsoft.Office.Tools.Excel.ApplicationFactory Factory = new Microsoft.Office.Tools.Excel.ApplicationFactory();
    }
}
