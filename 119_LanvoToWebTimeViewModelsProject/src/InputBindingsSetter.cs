/*
 * Adds input bindings to a FrameworkElement from an attached InputBindingCollection. Plain
 * bindings are added as they are. Bindings that implement IBoundBinding act as templates: each is
 * turned into a new KeyBinding or MouseBinding whose command is read by name from the element's
 * DataContext. Those generated objects are recorded in a private attached list, so a later change
 * of Value can remove exactly what was added before the new set goes in.
 */
using System.Windows;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using System.Reflection;
using System.Collections.Generic;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class InputBindingsSetter : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached(
            "Value",
            typeof(InputBindingCollection),
            typeof(InputBindingsSetter),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnInputBindingsChange))
        );

        /// <summary>
        /// Needed because generated bindings are new instances that do not appear in the old
        /// collection, so removing the old collection's items alone would leave them on the
        /// element.
        /// </summary>
        private static readonly DependencyProperty GeneratedBindingsProperty =
            DependencyProperty.RegisterAttached(
            "GeneratedBindings",
            typeof(List<InputBinding>),
            typeof(InputBindingsSetter)
        );

        private static void OnInputBindingsChange(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // Removal runs before addition, so a new Value replaces the old set rather than adding
            // to it, and setting Value to null only removes.
            if (d is FrameworkElement && a.OldValue is InputBindingCollection)
            {
                FrameworkElement target = d as FrameworkElement;
                InputBindingCollection oldInputBindings = a.OldValue as InputBindingCollection;

                foreach (InputBinding inputBinding in oldInputBindings)
                    target.InputBindings.Remove(inputBinding);

                List<InputBinding> generated = target.GetValue(GeneratedBindingsProperty) as List<InputBinding>;
                if (generated != null)
                    foreach (InputBinding inputBinding in generated)
                        target.InputBindings.Remove(inputBinding);
                target.ClearValue(GeneratedBindingsProperty);
            }

            if (d is FrameworkElement && a.NewValue is InputBindingCollection)
            {
                FrameworkElement target = d as FrameworkElement;
                InputBindingCollection newInputBindings = a.NewValue as InputBindingCollection;
                List<InputBinding> generated = new List<InputBinding>();
                target.SetValue(GeneratedBindingsProperty, generated);

                // Template bindings resolve against the DataContext as it is at this moment; a
                // later DataContext change does not re-run this, and a null result from Bind adds
                // nothing.
                foreach (InputBinding inputBinding in newInputBindings)
                {
                    if (inputBinding is IBoundBinding)
                    {
                        InputBinding newBinding = (inputBinding as IBoundBinding).Bind(target);
                        if (newBinding != null)
                        {
                            target.InputBindings.Add(newBinding);
                            generated.Add(newBinding);
                        }
                    }
                    else
                        target.InputBindings.Add(inputBinding);
                }
            }
        }

        public static InputBindingCollection GetValue(DependencyObject obj)
        {
            return (InputBindingCollection)obj.GetValue(ValueProperty);
        }

        public static void SetValue(DependencyObject obj, InputBindingCollection value)
        {
            obj.SetValue(ValueProperty, value);
        }
    }

    public class BoundKeyBinding : KeyBinding, IBoundBinding
    {
        public string CommandPath { get; set; }

        /// <summary>
        /// Returns null when there is no DataContext or it has no public property named
        /// CommandPath. If the property exists but holds no ICommand, it returns a binding with the
        /// same gesture and no command. Example: with CommandPath "Save" on a DataContext whose
        /// Save property holds a command, the result is a KeyBinding to that command with this
        /// gesture.
        /// </summary>
        public InputBinding Bind(FrameworkElement element)
        {
            if (element.DataContext != null)
            {
                PropertyInfo property = element.DataContext.GetType().GetProperty(CommandPath);
                if (property != null)
                {
                    ICommand boundCommand = property.GetValue(element.DataContext, null) as ICommand;
                    if (boundCommand == null)
                    {
                        return new KeyBinding { Gesture = this.Gesture };
                    }
                    return new KeyBinding(boundCommand, Gesture as KeyGesture);
                }
            }

            return null;
        }
    }

    public class BoundMouseBinding : MouseBinding, IBoundBinding
    {
        public string CommandPath { get; set; }

        /// <summary>
        /// Mirrors BoundKeyBinding.Bind. It yields a MouseBinding carrying the command found at
        /// CommandPath, or only the gesture when the property holds no command.
        /// </summary>
        public InputBinding Bind(FrameworkElement element)
        {
            if (element.DataContext != null)
            {
                PropertyInfo property = element.DataContext.GetType().GetProperty(CommandPath);
                if (property != null)
                {
                    ICommand boundCommand = property.GetValue(element.DataContext, null) as ICommand;
                    if (boundCommand == null)
                    {
                        return new MouseBinding { Gesture = this.Gesture };
                    }
                    return new MouseBinding(boundCommand, Gesture as MouseGesture);
                }
            }
            return null;
        }
    }
}
