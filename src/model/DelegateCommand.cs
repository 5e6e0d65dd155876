/*
 * Wraps an Action and a Func<bool> predicate as a WPF ICommand so a model method can be bound to a
 * control; the command parameter is ignored on both paths.
 */
using System;
using System.Windows.Input;

namespace InitializationTool.src.model
{
    public class DelegateCommand : ICommand
    {
        Action execute;
        Func<Boolean> canExecute;

        /// <summary>
        /// With no predicate, the command is always executable.
        /// </summary>
        public DelegateCommand(Action execute) :
            this(execute, () => true)
        {
        }

        public DelegateCommand(Action execute, Func<Boolean> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            if (canExecute == null)
            {
                throw new ArgumentNullException("canExecute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public void Execute()
        {
            this.execute();
        }

        public bool CanExecute()
        {
            return this.canExecute();
        }

        //要求があるときにコマンド監視
        bool ICommand.CanExecute(Object parameter)
        {
            return this.CanExecute();
        }

        //要求の再評価
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its
            // own input and focus events.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        void ICommand.Execute(Object parameter)
        {
            this.Execute();
        }
    }
}
