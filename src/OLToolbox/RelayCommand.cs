/*
 * Adapts delegates to ICommand so that a view model can bind an action, and an optional enable
 * test, to WPF controls.
 */
using System;
using System.Windows.Input;

namespace OLToolbox
{
    public class RelayCommand : ICommand
    {
        readonly Predicate<object> m_canExecute;
        readonly Action<object> m_execute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // The execute delegate is required. A null canExecute means the command is always
            // enabled.
            if (execute == null) throw new ArgumentNullException("execute");

            m_execute = execute;
            m_canExecute = canExecute;
        }
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return m_canExecute == null ? true : m_canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries
            // CanExecute on its own input events and nothing here raises the event.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter) { m_execute(parameter); }
    }
}
