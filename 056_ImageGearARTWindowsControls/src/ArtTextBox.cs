/*
 * A TextBox whose constructor flag decides whether clipboard use is allowed; when it is not, the
 * Loaded handler clears the context menu and binds Copy, Paste and Cut to handlers that disable
 * and swallow them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ImageGear.ART.Windows.Controls
{
    /// <summary>
    /// Custom text box used by the Annotator.
    /// </summary>
    internal class ArtTextBox : TextBox
    {
        private bool allowCopyPaste;

        public ArtTextBox(bool allowCopyPaste)
            : base()
        {
            this.allowCopyPaste = allowCopyPaste;
            Loaded += ArtTextBox_Loaded;
        }

        protected void ArtTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.allowCopyPaste){
                ContextMenu = null;
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CommandBinding_Executed, CommandBinding_CanNotExecute));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, CommandBinding_Executed, CommandBinding_CanNotExecute));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, CommandBinding_Executed, CommandBinding_CanNotExecute));
            }
        }

        /// <summary>
        /// Setting CanExecute to false and marking the query handled keeps the TextBox's built-in
        /// handling from enabling the command, so its key gestures do nothing.
        /// </summary>
        protected void CommandBinding_CanNotExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Marks any direct execution handled, so no text is copied, cut or pasted.
        /// </summary>
        protected void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

    }
}
