using System.Windows;
using System.Windows.Data;

namespace AttendenceClient.Framework
{
    /// <summary>
    /// DataContextSpy class, to use when binding to data context outside the visual tree
    /// </summary>
    public class DataContextSpy : Freezable
    {
        /// <summary>
        /// Reuses FrameworkElement's DataContext so the value is inherited when the spy sits in a
        /// resource dictionary.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
            FrameworkElement.DataContextProperty.AddOwner(typeof (DataContextSpy));

        /// <summary>
        /// Constructor
        /// </summary>
        public DataContextSpy()
        {
            // An empty binding points at the inherited DataContext itself, making it readable from
            // elements outside the visual tree.
            BindingOperations.SetBinding(this, DataContextProperty, new Binding());
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>
        /// Required by Freezable for cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DataContextSpy();
        }
    }
}
