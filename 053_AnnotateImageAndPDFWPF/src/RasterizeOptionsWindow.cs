/*
 * A dialog that collects rasterization settings: a bits-per-pixel value from a combo box and one
 * scale factor from a slider. On OK, ValidateFields parses the settings into the privately set
 * properties. The dialog closes with DialogResult true only if they pass; otherwise a warning
 * appears and the dialog stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnnotateImageAndPDF_WPF
{
    /// <summary>
    /// Interaction logic for RasterizeOptionsWindow.xaml
    /// </summary>
    public partial class RasterizeOptionsWindow : System.Windows.Window
    {
        public static RoutedCommand OkCmd = new RoutedCommand();

        public int BitsPerPixel { get; private set; }
        public double ScaleX { get; private set; }
        public double ScaleY { get; private set; }

        public RasterizeOptionsWindow(string title)
        {
            InitializeComponent();
            this.Title = title;
        }

        private void OkCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            if (ValidateFields())
            {
                this.DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show("Invalid parameters!", string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Assigns the properties as a side effect before it checks them, so they may hold values
        /// from a failed attempt.
        /// </summary>
        private bool ValidateFields()
        {
            try
            {
                // Text that is not a number, including an empty box, throws FormatException, which
                // the catch below turns into false.
                this.BitsPerPixel = int.Parse(comboBoxBitsPerPixel.Text.Trim());
                this.ScaleX = sliderScaleFactor.Value;
                // Both axes read the same slider value, so scaling is always uniform, for example
                // 1.5 horizontally and vertically.
                this.ScaleY = sliderScaleFactor.Value;
                return (ScaleX > 0) && (ScaleY > 0);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
