using System.Windows;
using System.Windows.Controls;
using ImageGear.Core;
using ImageGear.Formats.Common;
using ImageGear.Formats.DICOM;

namespace MedicalAndDicom_WPF
{
    /// <summary>
    /// Interaction logic for MprVisualizerWindow.xaml
    /// </summary>
    public partial class MprVisualizerWindow : Window
    {
        /// <summary>
        /// Default cnstructor
        /// </summary>
        public MprVisualizerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the visualizer
        /// </summary>
        /// <param name="pages">Collection of pages to visualize</param>
        /// <param name="mprViewType">Initial view type</param>
        public void InitializeMprVisualizer(ImGearDocumentPageArray pages, ImGearMprViewType mprViewType)
        {
            // The template must be applied before Initialize so the control's template parts exist
            // when the pages are handed to it.
            this.mprVisualizer.ApplyTemplate();
            mprVisualizer.Initialize(pages, mprViewType);
        }
    }
}
