/*
 * A templated content control that takes its look from the default style for ContextDialog. It
 * carries an IsOpen flag that its template or bindings can use.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;

    public class ContextDialog : System.Windows.Controls.ContentControl
    {
        #region Constructors and Destructors

        static ContextDialog()
        {
            // Points the default style key at this type, so its theme style is applied.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ContextDialog), new FrameworkPropertyMetadata(typeof(ContextDialog)));
        }

        #endregion

        #region Public Properties

        public bool IsOpen
        {
            get
            {
                return (bool)this.GetValue(IsOpenProperty);
            }

            set
            {
                this.SetValue(IsOpenProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// IsOpen binds two-way by default. A XAML binding without an explicit Mode therefore also
        /// writes changes made on the control back to its source.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen",
            typeof(bool),
            typeof(ContextDialog),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion
    }
}
