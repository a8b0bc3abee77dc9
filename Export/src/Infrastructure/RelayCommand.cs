using System;
using System.Windows.Input;

namespace Export.Infrastructure
{
    public class RelayCommand : ICommand
    {
        // Stores the command's main delegates.
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        /// <summary>
        /// Creates a new relay command.
        /// Note that since there is no CanExecute function, this command will
        /// always execute when invoked.
        /// </summary>
        /// <param name="execute">An execute callback.</param>
        public RelayCommand(Action execute) : this(execute, null)
        { }

        /// <summary>
        /// Creates a new relay command.
        /// </summary>
        /// <param name="execute">An execute callback.</param>
        /// <param name="canExecute">A CanExecute callback.</param>
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            // Rejected here so Execute never needs a null check.
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// This event enables the use of the CommandManager for detecting
        /// changes and re-evaluating the canExecute function.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Without canExecute the command is always enabled, so handlers are never hooked to
            // RequerySuggested.
            add
            {
                // WPF's CommandManager raises RequerySuggested on focus and input changes.
                // canExecute runs often and should stay cheap.
                if (canExecute != null)
                    CommandManager.RequerySuggested += value;
            }

            remove
            {
                if (canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Determine if the command can execute in its current state.
        /// Automatically registered/unregistered with the CommandManager.
        /// </summary>
        /// <returns>A bool that indicates if the command can currently execute.</returns>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // parameter is ignored, since both delegates take no arguments.
            return canExecute == null || canExecute();
        }

        /// <summary>
        /// Invoke the execute delegate.
        /// </summary>
        public void Execute(object parameter)
        {
            // Does not consult canExecute; disabling is left to the command source.
            execute();
        }
    }
}
