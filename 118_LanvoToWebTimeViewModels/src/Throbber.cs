/*
 * Defines a WPF control whose only stored state is the Text dependency property registered in its
 * static constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvoTo.WebTime.ViewModels
{
    public class Throbber : Control, ICommandSource
    {
        static Throbber()
        {
            // The default is null, so Text reads null until it is set, styled or bound.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Throbber), new UIPropertyMetadata(null));

            // Makes WPF use the default style keyed by the Throbber type instead of Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Throbber), new FrameworkPropertyMetadata(typeof(Throbber)));
        }

        public static readonly DependencyProperty TextProperty;

        /// <summary>
        /// Bindings and styles use TextProperty directly, so logic added to these accessors would
        /// be skipped.
        /// </summary>
        public string Text
        {
            set { SetValue(TextProperty, value); }

            get { return (string)GetValue(TextProperty); }
        }

        #region ICommandSource Members

        public ICommand Command { get { return null; } }

        public object CommandParameter { get { return null; } }

        public IInputElement CommandTarget { get { return null; } }

        #endregion
    }
}
