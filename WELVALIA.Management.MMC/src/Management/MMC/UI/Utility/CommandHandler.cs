// RelayCommand is the installer's (WELVALIA.Installer/src/WpfUi/Utility/RelayCommand.cs, compiled in by path).
global using WELVALIA.Installer.WpfUi.Utility;
using System;
using System.Windows.Input;

namespace WELVALIA.Management.MMC.UI.Utility
{
    /// <summary>
    /// ICommand that hands the command parameter to an action; always executable.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action<object> _action;

        public CommandHandler(Action<object> action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _action(parameter);
        }
    }
}
