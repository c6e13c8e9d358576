/*
 * A user control with two dependency properties, a list of menu items and the data template used
 * to display them, for its XAML to bind to.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    public class CategoryView : UserControl
    {
        public CategoryView()
        {
            // Gives each instance its own list, because the registered default is null and a
            // reference-type default would be shared by every instance.
            MenuItems = new ArrayList();
        }

        public ArrayList MenuItems
        {
            get { return (ArrayList)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        public DataTemplate MenuTemplate
        {
            get { return (DataTemplate)GetValue(MenuTemplateProperty); }
            set { SetValue(MenuTemplateProperty, value); }
        }

        public static readonly DependencyProperty MenuTemplateProperty = DependencyProperty.Register("MenuTemplate", typeof(DataTemplate), typeof(CategoryView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(ArrayList), typeof(CategoryView), new UIPropertyMetadata(null));
    }
}
