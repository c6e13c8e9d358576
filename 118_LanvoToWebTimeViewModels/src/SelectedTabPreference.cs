/*
 * Declares an attached string property, Key, that can be set on any DependencyObject and read back
 * through GetKey and SetKey.
 */
using System.Windows;

namespace LanvoTo.WebTime.ViewModels
{
    public static class SelectedTabPreference
    {
        /// <summary>
        /// The default is null and no change callback is registered, so setting Key only stores the
        /// value.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.RegisterAttached("Key", typeof(string), typeof(SelectedTabPreference), new UIPropertyMetadata(null));

        public static string GetKey(DependencyObject obj)
        {
            return (string)obj.GetValue(KeyProperty);
        }

        public static void SetKey(DependencyObject obj, string value)
        {
            obj.SetValue(KeyProperty, value);
        }

        private static void KeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
        }
    }
}
