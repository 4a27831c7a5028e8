using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats.Common;
using ImageGear.Formats.DICOM;
using ImageGear.Formats.SimplifiedMetadata;

namespace MedicalAndDicom_WPF
{
    /// <summary>
    /// Interaction logic for LayerPasswordWindow.xaml
    /// </summary>
    public partial class LayerPasswordWindow : Window
    {
        /// <summary>
        /// Create a new password window for layer.
        /// </summary>
        public LayerPasswordWindow(String layerName)
        {
            // Shows which protected layer the password is for.
            InitializeComponent();
            this.layerNameLabel.Content = layerName;
        }

        /// <summary>
        /// Get a user entered password.
        /// </summary>
        public String Password
        {
            get
            {
                // PasswordBox.Password is plain text; it is read only once the dialog has closed.
                return this.passwordBox.Password;
            }
        }

        private void OkCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes it return
            // true; Cancel returns false through IsCancel.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The XAML binds the OK button and its CommandBinding to this static field.
        /// </summary>
        public static RoutedCommand okCmd = new RoutedCommand();
    }
}
