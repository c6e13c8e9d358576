using System;
using System.Windows.Input;

namespace AttendenceClient.Framework {
    /// <summary>
    /// Relay Command class for bind command to button
    /// </summary>
    public class RelayCommand : ICommand {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        /// <summary>
        /// Constructor with no condition
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, null) {
        }

        /// <summary>
        /// Constructor with condition
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
            if (execute == null) {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter) {
            // With no predicate the command can always run.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Hooks into CommandManager, so WPF requery events, not this class, refresh CanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// If command is executable
        /// </summary>
        public void Execute(object parameter) {
            _execute(parameter);
        }
    }
}
