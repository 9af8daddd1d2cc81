// Callers in every Boom3D namespace name RelayCommand unqualified, some beside CommunityToolkit's.
global using RelayCommand = Boom3D.Controls.RelayCommand;
using System;
using System.Windows.Input;

namespace Boom3D.Controls
{
    /// <summary>
    /// A command that runs an action with the command parameter.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
