/*
 * Exposes a command held in its Command dependency property as an ICommand of its own, so callers
 * can point at one object while the real command behind it is set or replaced later. CanExecute
 * and Execute pass straight through to that command. When Command changes, OnCommandChanged moves
 * one stored forwarding handler from the old command's CanExecuteChanged to the new one's, and
 * OnCommandCanExecuteChanged relays each notification to this object's own subscribers. Deriving
 * from Freezable requires CreateInstanceCore, which returns a fresh, empty instance.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace WebConfigEditor.Commands
{
    public class CommandReference : Freezable, ICommand
    {
        /// <summary>
        /// Combined delegate of this object's own CanExecuteChanged subscribers, changed only
        /// through the compare-exchange loops in the event accessors.
        /// </summary>
        private EventHandler _canExecuteChangedHandler;
        private readonly EventHandler _commandCanExecuteChangedHandler;
        public CommandReference()
            : base()
        {
            // Created once and kept, so the delegate attached to a command is the same instance
            // later detached from it.
            _commandCanExecuteChangedHandler = OnCommandCanExecuteChanged;
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            // Reads the field into a local so that an unsubscribe on another thread between the
            // null check and the call cannot leave a null to invoke.
            EventHandler handler = _canExecuteChangedHandler;
            if (handler != null)
            {
                // Passes on the inner command's sender and arguments unchanged, not this object.
                handler(sender, e);
            }
        }

        public static readonly DependencyProperty CommandProperty =
                DependencyProperty.Register("Command",
                    typeof(ICommand),
                    typeof(CommandReference),
                    new PropertyMetadata(OnCommandChanged));

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChangedHandler;
                // Lock-free update: if another thread changed the field after it was read, the
                // exchange returns that newer value and the loop combines again, e.g. read A,
                // another thread stores A+B, exchange fails, next pass combines onto A+B.
                do
                {
                    handler2 = canExecuteChanged;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    canExecuteChanged = Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChangedHandler, handler3, handler2);
                }
                while (canExecuteChanged != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChangedHandler;
                do
                {
                    handler2 = canExecuteChanged;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    canExecuteChanged = Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChangedHandler, handler3, handler2);
                }
                while (canExecuteChanged != handler2);
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            // With no command set, reports false instead of throwing.
            return Command != null ? Command.CanExecute(parameter) : false;
        }

        public void Execute(object parameter)
        {
            Command.Execute(parameter);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }

        private static void OnCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var commandReference = dependencyObject as CommandReference;
            var oldCommand = eventArgs.OldValue as ICommand;
            var newCommand = eventArgs.NewValue as ICommand;

            // Moves the forwarding handler from the old command to the new one.
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= commandReference._commandCanExecuteChangedHandler;
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference._commandCanExecuteChangedHandler;
            }
        }
    }
}
