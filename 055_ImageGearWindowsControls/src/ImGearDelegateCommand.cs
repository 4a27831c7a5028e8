namespace ImageGear.Windows.Controls
{
    using System;
    using System.Windows.Input;

    using ImageGear.Core;

    /// <summary>
    /// ICommand implementation for an action on a method and a predicate.
    /// </summary>
    public class ImGearDelegateCommand : ICommand
    {
        /// <summary>
        /// A null manager means CanExecuteChanged never raises, so the command's enabled state is
        /// only checked when the UI asks for it.
        /// </summary>
        private readonly IImGearCommandManager commandManager;

        private ImGearFunc<object, bool> canExecute;
        private Action<object> executeAction;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearDelegateCommand"/> class and
        /// hooks it up to a command manager.
        /// </summary>
        /// <param name="executeAction">The action to execute when <see cref="ICommand.Execute"/> is called.</param>
        /// <param name="canExecute">A function that is queried (indirectly) by the command when <see cref="ICommand.CanExecute"/> is called.</param>
        /// <param name="commandManager">The command manager to hook this command into.</param>
        public ImGearDelegateCommand(Action<object> executeAction, ImGearFunc<object,bool> canExecute, IImGearCommandManager commandManager)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
            this.commandManager = commandManager;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearDelegateCommand"/> class
        /// without a command manager.
        /// </summary>
        /// <param name="executeAction">The action to execute when <see cref="ICommand.Execute"/> is called.</param>
        /// <param name="canExecute">A function that is queried (indirectly) by the command when <see cref="ICommand.CanExecute"/> is called.</param>
        public ImGearDelegateCommand(Action<object> executeAction, ImGearFunc<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
            this.commandManager = null;
        }

        #region ICommand Members

        /// <summary>
        /// An EventHandler to delegate into the command manager's RequerySuggested event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to the manager's RequerySuggested event and are not stored on
            // this object. Without a manager, the subscription is silently dropped.
            add
            {
                if (this.commandManager != null)
                    this.commandManager.RequerySuggested += value;
            }
            remove
            {
                if (this.commandManager != null)
                    this.commandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Query the given predicate on whether to execute the action.
        /// </summary>
        /// <param name="parameter">The parameter to pass into both the execute action and the predicate.</param>
        /// <returns><see langword="true"/> if the predicate returned <see langword="true"/> when queried with the given parameter, or if no predicate had been given to the constructor; otherwise <see langword="false"/>.</returns>
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always enabled.
            if (this.canExecute == null)
                return true;
            return this.canExecute(parameter);
        }

        /// <summary>
        /// Invoke the given action.
        /// </summary>
        /// <param name="parameter">The parameter to pass into the action.</param>
        public void Execute(object parameter)
        {
            // There is no null check, so a command built with a null action throws
            // NullReferenceException here. Execute also does not consult CanExecute first.
            this.executeAction(parameter);
        }

        #endregion
    }
}
