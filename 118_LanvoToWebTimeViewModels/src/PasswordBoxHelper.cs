/*
 * Lets a PasswordBox's password be bound through an attached Password property and copies values
 * both ways: setting the property writes into the box, and typing in the box writes back into the
 * property.
 */
using System.Windows;
using System.Windows.Controls;

//http://stackoverflow.com/questions/440392/change-a-passwordboxs-password-using-binding
namespace LanvoTo.WebTime.ViewModels
{
    public class PasswordBoxHelper
    {
        // Password
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password",
            typeof(string), typeof(PasswordBoxHelper), new UIPropertyMetadata(string.Empty, OnPasswordTextChanged));

        public static string GetPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }
        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }
        private static void OnPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = (PasswordBox)sender;
            // Writing the attached property triggers OnPasswordTextChanged again, which finds
            // equal values and leaves the box alone.
            SetPassword(passwordBox, passwordBox.Password);
        }
        private static void OnPasswordTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is PasswordBox)
            {
                PasswordBox passwordBox = sender as PasswordBox;
                // Register a handler for when the Text changes (so we can hook the Changed event).
                if (passwordBox != null)
                {
                    // Removing before adding keeps a single subscription even though this callback
                    // runs on every property change.
                    passwordBox.PasswordChanged -= OnPasswordBoxPasswordChanged;
                    passwordBox.PasswordChanged += OnPasswordBoxPasswordChanged;
                }
                // When the change came from typing, the property already equals the box's text, so
                // the box is not set again; this stops the two handlers from feeding each other.
                if ((string)args.NewValue != passwordBox.Password)
                {
                    passwordBox.Password = (string)args.NewValue;
                }
            }
        }
    }
}
