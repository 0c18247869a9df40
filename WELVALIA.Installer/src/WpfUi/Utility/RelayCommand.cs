/*
 * Adapts a parameterless action and an optional predicate to WPF's ICommand; the command parameter
 * is ignored.
 */
using System;
using System.Windows.Input;

namespace WELVALIA.Installer.WpfUi.Utility
{
    public class RelayCommand : ICommand
    {
        private readonly Action action;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action action) : this(action, null)
        { }

        public RelayCommand(Action action, Func<bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            // Only commands with a predicate hook CommandManager.RequerySuggested; without one
            // CanExecute never changes, so there is nothing to report.
            add { if (canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Rechecks the predicate so a direct call cannot run a disabled command; a null action
            // does nothing.
            if (CanExecute(parameter) && action != null)
            {
                action();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            // Asks WPF to requery every command, not just this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
