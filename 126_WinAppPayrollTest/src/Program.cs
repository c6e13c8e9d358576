using System;
using System.Windows.Forms;

namespace WinAppPayrollTest
{
    static class Program
    {
        /// <summary>
        /// The program's one window, the calculation and publication form.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
