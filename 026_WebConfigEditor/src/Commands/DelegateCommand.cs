/*
 * Wraps a parameterless action and an optional predicate as an ICommand; the ICommand parameter is
 * ignored by both members. CanExecuteChanged subscribers are kept as weak references through
 * WeakEventHelper, so this command does not keep them alive. Unless automatic query is disabled,
 * each subscriber is also attached to CommandManager.RequerySuggested, letting WPF requery on its
 * own, while OnCanExecuteChanged raises the weak list directly. Toggling IsAutomaticQueryDisabled
 * moves the still-live handlers on or off RequerySuggested.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WebConfigEditor.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod = null;

        private readonly Func<bool> _canExecuteMethod = null;

        /// <summary>
        /// When true, subscribers hear only OnCanExecuteChanged, never CommandManager requeries.
        /// </summary>
        private bool _isAutomaticQueryDisabled = false;

        /// <summary>
        /// Stays null until the first subscription, which creates it with capacity 2; the helper
        /// methods accept null.
        /// </summary>
        private List<WeakReference> _canExecuteChangedHandlers;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null, false)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : this(execute, canExecute, false)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod, bool isAutomaticQueryDisabled)
        {
            if (executeMethod == null)
            {
                // Only the action is required; a null predicate makes the command always
                // executable.
                throw new ArgumentNullException("executeMethod");
            }

            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
            _isAutomaticQueryDisabled = isAutomaticQueryDisabled;
        }

        protected virtual void OnCanExecuteChanged()
        {
            // Calls each live handler with a null sender and EventArgs.Empty, dropping entries
            // whose handlers were reclaimed.
            WeakEventHelper.InvokeHandlers(_canExecuteChangedHandlers);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (!_isAutomaticQueryDisabled)
                {
                    CommandManager.RequerySuggested += value;
                }
                WeakEventHelper.AddWeakEventHandler(ref _canExecuteChangedHandlers, value, 2);
            }
            remove
            {
                if (!_isAutomaticQueryDisabled)
                {
                    CommandManager.RequerySuggested -= value;
                }
                WeakEventHelper.RemoveWeakEventHandler(_canExecuteChangedHandlers, value);
            }
        }

        /// <summary>
        /// Warnning: Expected that this property is never used after this DelegateCommant is created.
        /// </summary>
        public bool IsAutomaticQueryDisabled
        {
            get { return _isAutomaticQueryDisabled; }
            set
            {
                // Acts only on a real change, so handlers are never attached to RequerySuggested
                // twice.
                if (_isAutomaticQueryDisabled != value)
                {
                    if (value)
                    {
                        WeakEventHelper.RemoveHandlersFromRequerySuggested(_canExecuteChangedHandlers);
                    }
                    else
                    {
                        WeakEventHelper.AddHandlersToRequerySuggested(_canExecuteChangedHandlers);
                    }
                    _isAutomaticQueryDisabled = value;
                }
            }
        }

        public bool CanExecute()
        {
            // No predicate means true.
            return (_canExecuteMethod == null || _canExecuteMethod());
        }

        public void Execute()
        {
            if (_executeMethod != null)
            {
                _executeMethod();
            }
        }

        #region ICommand Members

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        #endregion
    }
}
