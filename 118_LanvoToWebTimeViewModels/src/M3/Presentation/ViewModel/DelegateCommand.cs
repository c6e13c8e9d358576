/*
 * Two ICommand implementations that forward Execute and CanExecute to delegates given at
 * construction; a missing predicate means the command can always execute. Neither raises
 * CanExecuteChanged itself: subscriptions pass through to WPF's CommandManager.RequerySuggested,
 * so the predicate is asked again whenever WPF suggests a requery. The generic form first turns
 * the command parameter into T.
 */
using System;
using System.Windows.Input;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// A command that calls a delegate; CanExecute asks the optional predicate.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }

    /// <summary>
    /// A command that calls a delegate with its parameter, converted to T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(Convert(parameter));
        }

        public void Execute(object parameter)
        {
            execute(Convert(parameter));
        }

        private static T Convert(object parameter)
        {
            // A null or already typed parameter is cast straight through.
            if (parameter == null || parameter is T)
                return (T)parameter;
            // Nullable<T> is converted as its underlying type: for int?, the string "5" goes to
            // int and becomes 5.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)Enum.Parse(type, parameter.ToString());
            // Invariant culture makes "1.5" convert to 1.5 for double, whatever the user's
            // culture.
            return (T)System.Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
