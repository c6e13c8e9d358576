/*
 * Lists each recalculated employee as it arrives and shows the running count in the title;
 * AddEmployee must run on the UI thread, which MainWindow ensures through Dispatcher.BeginInvoke.
 */
using System.Windows;

namespace Recalculator
{
    /// <summary>
    /// Interaction logic for ResultWindow.xaml
    /// </summary>
    public partial class ResultWindow
    {
        private int _counter;

        public ResultWindow()
        {
            InitializeComponent();
            _counter = 0;
            Title = "Calculated: " + _counter;
        }

        public void AddEmployee(RecalculatorEmployee employee)
        {
            lvEmployees.Items.Add(employee);
            lvEmployees.Items.Refresh();
            _counter++;
            Title = "Calculated: " + _counter;
        }
    }
}
