/*
 * Lets calling code move keyboard focus to an element and be told about focus changes. A
 * FocusTrigger instance is attached to an element through the FocusTrigger attached property,
 * which binds the instance to that element. A Focus request made before binding is remembered in
 * isTriggered and replayed through the dispatcher once binding happens. The got-focus and
 * lost-focus callbacks passed to the constructor are posted to the dispatcher at Input priority
 * rather than run inside the focus event.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class FocusTrigger
    {
        public static readonly DependencyProperty FocusTriggerProperty
            = DependencyProperty.RegisterAttached("FocusTrigger", typeof(FocusTrigger), typeof(FocusTrigger), new UIPropertyMetadata(null, OnFocusTriggerPropertyChanged));

        private IInputElement focusElement;
        /// <summary>
        /// Set when Focus runs while no element is bound; BindInputElement checks it to replay that
        /// request.
        /// </summary>
        private bool isTriggered;
        private Action onGotKeyboardFocus;
        private Action onLostKeyboardFocus;

        /// <summary>
        /// When an element's attached trigger is replaced, the previous trigger is unbound first.
        /// The new one is bound only if the element can take keyboard input; otherwise it stays
        /// unbound.
        /// </summary>
        private static void OnFocusTriggerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // Clear Old Data
            FocusTrigger old = a.OldValue as FocusTrigger;
            if (old != null)
                old.ClearInputElement();

            // Bind New Named Trigger
            FocusTrigger trigger = a.NewValue as FocusTrigger;
            if (trigger != null)
            {
                if (d is IInputElement)
                    trigger.BindInputElement(d as IInputElement);
            }
        }

        public FocusTrigger() { }

        public FocusTrigger(Action onGotKeyboardFocus, Action onLostKeyboardFocus)
        {
            this.onGotKeyboardFocus = onGotKeyboardFocus;
            this.onLostKeyboardFocus = onLostKeyboardFocus;
        }

        private void BindInputElement(IInputElement element)
        {
            focusElement = element;

            // Handlers are hooked only for callbacks supplied at construction, and
            // ClearInputElement unhooks under the same conditions, so subscribe and unsubscribe
            // stay paired.
            if (onGotKeyboardFocus != null)
                focusElement.GotKeyboardFocus += GotKeyboardFocus;

            if (onLostKeyboardFocus != null)
                focusElement.LostKeyboardFocus += LostKeyboardFocus;

            // Replays an earlier request. Example: Focus() is called while unbound, so isTriggered
            // is set. On attach, this queues Focus, which now finds focusElement, focuses it and
            // clears the flag.
            if (isTriggered)
                FocusDelayed();
        }

        private void ClearInputElement()
        {
            if (onGotKeyboardFocus != null)
                focusElement.GotKeyboardFocus -= GotKeyboardFocus;

            if (onLostKeyboardFocus != null)
                focusElement.LostKeyboardFocus -= LostKeyboardFocus;

            isTriggered = false;
            focusElement = null;
        }

        public void Focus()
        {
            // If Element is ready, Focus it
            if (focusElement != null)
            {
                Keyboard.Focus(focusElement as IInputElement);
                isTriggered = false;
            }
            else // Otherwise queue it for the Focus upon Binding
                isTriggered = true;
        }

        public void FocusIfTrue(bool value)
        {
            // If requested, Focus it Later
            if (value)
            {
                FocusDelayed();
            }
        }

        public void FocusDelayed()
        {
            // Asyn Focus for when window is loading
            // Note: Commands are queued in a yet to be known order during Loading
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(Focus), DispatcherPriority.Input, null);
        }

        private void GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (onGotKeyboardFocus != null)
                Dispatcher.CurrentDispatcher.BeginInvoke(onGotKeyboardFocus, DispatcherPriority.Input, null);
        }

        /// <summary>
        /// LostKeyboardFocus bubbles up from children, so the check below ignores focus moving
        /// between elements inside this one.
        /// </summary>
        private void LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Check that the Container Lost its Focus
            if (!focusElement.IsKeyboardFocusWithin && onLostKeyboardFocus != null)
                Dispatcher.CurrentDispatcher.BeginInvoke(onLostKeyboardFocus, DispatcherPriority.Input, null);
        }

        #region Attached Properties
        public static FocusTrigger GetFocusTrigger(DependencyObject obj)
        {
            return (FocusTrigger)obj.GetValue(FocusTriggerProperty);
        }

        public static void SetFocusTrigger(DependencyObject obj, FocusTrigger value)
        {
            obj.SetValue(FocusTriggerProperty, value);
        }
        #endregion
    }
}
