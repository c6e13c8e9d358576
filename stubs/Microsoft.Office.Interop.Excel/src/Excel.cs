// Stand-in for Microsoft.Office.Interop.Excel: Application (Visible, Workbooks, COMAddIns, Quit), Workbooks.Add, XlSheetType.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSheetType
    {
        xlChart = -4109,
        xlDialogSheet = -4116,
        xlExcel4IntlMacroSheet = 4,
        xlExcel4MacroSheet = 3,
        xlWorksheet = -4167
    }

    public interface Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        COMAddIns COMAddIns { get; }
        void Quit();
    }

    public interface Workbooks
    {
        object Add(object Template);
    }

    /// <summary>
    /// Excel started through its automation class "Excel.Application".
    /// </summary>
    public class ApplicationClass : Application
    {
        private readonly object application;

        public ApplicationClass()
        {
            application = Automation.Create("Excel.Application");
        }

        public bool Visible
        {
            get { return (bool)Automation.Get(application, "Visible"); }
            set { Automation.Set(application, "Visible", value); }
        }

        public Workbooks Workbooks
        {
            get { return new WorkbooksObject(Automation.Get(application, "Workbooks")); }
        }

        public COMAddIns COMAddIns
        {
            get { return new COMAddInsObject(Automation.Get(application, "COMAddIns")); }
        }

        public void Quit()
        {
            Automation.Call(application, "Quit");
        }

        private sealed class WorkbooksObject : Workbooks
        {
            private readonly object workbooks;

            public WorkbooksObject(object workbooks)
            {
                this.workbooks = workbooks;
            }

            public object Add(object Template)
            {
                return Automation.Call(workbooks, "Add", Template);
            }
        }
    }
}
