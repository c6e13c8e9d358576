using System.Windows;

namespace SimTime
{
    /// <summary>
    /// Interaction logic for SimulationWindow.xaml
    /// </summary>
    public partial class SimulationWindow : Window
    {
        /// <summary>
        /// The caller sets DataContext to a SimulationViewModel before calling Show.
        /// </summary>
        public SimulationWindow()
        {
            InitializeComponent();
        }
    }
}
