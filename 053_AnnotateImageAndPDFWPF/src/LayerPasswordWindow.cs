/*
 * A modal dialog that shows a layer's name and collects a password for it. The caller shows the
 * dialog and reads Password only if the OK command has set DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnnotateImageAndPDF_WPF
{
    /// <summary>
    /// Interaction logic for LayerPasswordWindow.xaml
    /// </summary>
    public partial class LayerPasswordWindow : System.Windows.Window
    {
        public static RoutedCommand OkCmd = new RoutedCommand();

        public LayerPasswordWindow(string layerName)
        {
            InitializeComponent();
            this.layerNameLabel.Content = layerName;
        }

        public string Password
        {
            get
            {
                return this.passwordBox.Password;
            }
        }

        /// <summary>
        /// Setting DialogResult to true makes ShowDialog return true, which tells the caller that
        /// Password was confirmed rather than cancelled.
        /// </summary>
        private void OkCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }
    }
}
