/*
 * Wraps an Action<T> and an optional Func<T, bool> as a WPF ICommand, casting the untyped command
 * parameter to T before calling either delegate. Without a predicate the command is always
 * executable and never asks WPF to requery.
 */
using System;
using System.Windows.Input;

namespace Export.Infrastructure
{
    /// <summary>
    /// RelayCommand whose delegates take the command parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        { }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            // A command must have something to run; only the predicate may be null.
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers attach to CommandManager.RequerySuggested only when a predicate exists,
                // because a command without one always gives the same answer.
                if (canExecute != null)
                    CommandManager.RequerySuggested += value;
            }

            remove
            {
                if (canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            // The parameter must be a T, or null when T is a reference type; anything else makes
            // the cast throw.
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
