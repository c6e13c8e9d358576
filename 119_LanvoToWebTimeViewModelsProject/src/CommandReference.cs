/*
 * Wraps another ICommand so it can be declared in XAML and bound wherever a command is expected.
 * Command is a dependency property, so it can be set by a data binding. CanExecute and Execute
 * pass straight through to it, and its CanExecuteChanged is re-raised from this object. With no
 * inner command set, CanExecute returns false and Execute does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class CommandReference : Freezable, ICommand
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference),
            new PropertyMetadata(new PropertyChangedCallback(OnCommandChanged)));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (Command != null) Command.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Reads the event into a local before the null check, then raises it with this reference
        /// as sender rather than the inner command.
        /// </summary>
        private void OnInnerCanExecuteChanged(object sender, EventArgs e)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null) handler(this, e);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandReference commandRef = d as CommandReference;
            ICommand oldCommand = e.OldValue as ICommand;
            ICommand newCommand = e.NewValue as ICommand;

            // Forwards the inner command's CanExecuteChanged to this reference's subscribers,
            // including those added after this call.
            if (oldCommand != null) oldCommand.CanExecuteChanged -= commandRef.OnInnerCanExecuteChanged;
            if (newCommand != null) newCommand.CanExecuteChanged += commandRef.OnInnerCanExecuteChanged;
        }

        /// <summary>
        /// The Freezable base calls this to get a blank instance when cloning, then copies the
        /// property values onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }
    }
}
