/*
 * Two ICommand implementations that run a stored delegate when a bound control fires. The plain
 * one takes no argument and can always run. The generic one passes the parameter on as T and asks
 * an optional predicate whether it can run.
 */
using System;
using System.Windows.Input;

namespace Quadalor_Common.Common
{
    public class CommandBase : ICommand
    {
        public Action CommandAction { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Always true, so a control bound to this command is never disabled by it.
            return true;
        }

        public void Execute(object parameter)
        {
            // With no action set, executing does nothing.
            CommandAction?.Invoke();
        }
    }

    public class CommandBase<T> : ICommand
    {
        public Action<T> CommandAction { get; set; }

        public Func<bool> CanExecuteFunc { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no predicate set, the command can run.
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a T, null included, arrives as default(T); a
            // CommandBase<int> given the string "3" passes 0.
            CommandAction?.Invoke(parameter is T value ? value : default(T));
        }
    }
}
