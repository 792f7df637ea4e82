/*
 * Two ICommand adapters that pass Execute on to a delegate: the first calls an Action with no
 * argument, the second hands the command parameter to an Action<T>. Both route CanExecuteChanged
 * subscriptions to CommandManager.RequerySuggested. WPF therefore asks CanExecute again whenever
 * the CommandManager suggests a requery, and neither command raises the event itself.
 */
using System;
using System.Windows.Input;

namespace CyroTra.ChatUI
{
    /// <summary>
    /// 执行一个无参方法的命令；canExecute为空时总是可执行
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// 以命令参数调用方法的命令
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Always true: the generic command takes no predicate, so a bound control is never
            // disabled by it.
            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter is cast to T, so a parameter of another type throws
            // InvalidCastException here.
            _execute((T)parameter);
        }
    }
}
