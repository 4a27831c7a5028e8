using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ImageGear.Core;
using ImageGear.Formats.DICOM;
using ImageGear.Processing;
using ImageGear.Windows;
using ImageGear.Windows.Controls;

namespace MedicalAndDicom_WPF
{
    /// <summary>
    /// Interaction logic for WindowLevelAndRescale.xaml
    /// </summary>
    public partial class WindowLevelAndRescale : Window
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="page">Page that must be processed</param>
        /// <param name="pageView">Owning viever</param>
        public WindowLevelAndRescale(ImGearRasterPage page, PageView pageView)
        {
            InitializeComponent();

            // The text boxes still hold their XAML text here; InitGUIElements later overwrites
            // them with the page's slope and intercept.
            rescaleSlopeValue = textBoxRescaleSlope.Text;
            rescaleSlopeIntercept = textBoxRescaleIntercept.Text;

            targetPage = page;
            ownerPageView = pageView;

            // Kept unchanged so Cancel can put it back; every edit in this dialog goes to the
            // clone.
            originalDisplaySettings = targetPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
            if (originalDisplaySettings == null)
                currentDisplaySettings = new ImGearDICOMDisplaySettings();
            else
                currentDisplaySettings = originalDisplaySettings.Clone();

            /* currentDisplaySettings will be partialy filled 
             * if this dialog will open for the first time */
            if (currentDisplaySettings.Modality == null)
                currentDisplaySettings.Modality = new ImGearModalityTransform();
            // The window sliders write straight into VOI.Window, so a VOI transform must exist
            // before any slider event fires.
            if (currentDisplaySettings.VOI == null)
            {
                currentDisplaySettings.SetAutoVOITransform(targetPage);
            }

            // After updating the page all things done to currentDisplaySettings will be seen
            targetPage.DICOMDisplaySettings = currentDisplaySettings;
            // The summary LUT has to be rebuilt after settings change, or the view keeps showing
            // the old mapping.
            currentDisplaySettings.UpdateDisplaySummaryLUT(targetPage.DIB);

            // Calculate some Min and Max page values.
            ImGearChannelStatistics[] PageStats = ImGearRasterProcessing.CalculateStatistics(targetPage);
            // Only the first channel is read, so min and max come from channel 0 even on
            // multi-channel pages.
            int PageMin = PageStats[0].Min;
            int PageMax = PageStats[0].Max;

            // Store some values calcilated using Rescale Transform parameters
            rescaledMin = CalculateRescaledValue(PageMin);
            // Min and max are rescaled with the slope and intercept in effect at open and are not
            // recomputed later, not even by Reset.
            rescaledMax = CalculateRescaledValue(PageMax);
            // Inclusive count of values, e.g. rescaled min -1024 and max 3071 give a range of
            // 4096.
            rescaledRange = rescaledMax - rescaledMin + 1;

            // Initialize GUI elements depending on ginger values
            InitGUIElements();
        }

        #region Local Variables

        // Rescale transform Slope and Intercept values preserved as strings.
        // It'll be used to correctrly handle not a numbers like "2,"
        private string rescaleSlopeValue;
        /// <summary>
        /// Last intercept text accepted, restored by the catch block when a change is rejected.
        /// </summary>
        private string rescaleSlopeIntercept;
        /// <summary>
        /// Starts true so slider events raised while the XAML loads and during InitGUIElements do
        /// not redraw the page.
        /// </summary>
        private bool initializingElements = true;
        private bool slopeValueIsOK = true;
        private bool interceptValueIsOK = true;
        private bool gammaValueIsOK = true;

        // Some Min and Max page values calculated with RescaleTransform
        private int rescaledMin;
        private int rescaledMax;
        // Storing it here prevent of recounting it in further needings
        private int rescaledRange;

        // ImGearRasterPage this dialog is attached to
        private ImGearRasterPage targetPage;
        // ImGearPageView this dialog is attached by
        private PageView ownerPageView;

        // This is our current one
        private ImGearDICOMDisplaySettings currentDisplaySettings;
        // To discard all the changes this will store the original DISPLAY SETTINGS
        private ImGearDICOMDisplaySettings originalDisplaySettings;
        #endregion

        #region Event Handlers

        // Slope value has been changed
        private void textBoxRescaleSlope_TextChanged(object sender, TextChangedEventArgs e)
        {
            // PREVENT OF ENTERING NOT A NUMBERS LIKE 2,, -,, ETC
            // Minus one is the only wrong number. Will not allow it alone.
            if (String.Equals(textBoxRescaleSlope.Text, String.Empty, StringComparison.CurrentCulture) ||
                String.Equals(textBoxRescaleSlope.Text, "-", StringComparison.CurrentCulture))
            {
                // An empty box or a lone "-" is kept as typed but disables Apply and OK until a
                // fuller value is entered.
                rescaleSlopeValue = textBoxRescaleSlope.Text;
                slopeValueIsOK = false;
                buttonApply.IsEnabled = false;
                buttonOK.IsEnabled = buttonApply.IsEnabled;
                return;
            }

            // Store the slope value and try to calculate this value.
            try
            {
                // The text is parsed first, so a value that is not a number goes to the catch
                // block before it is stored.
                Convert.ToDouble(textBoxRescaleSlope.Text);
                rescaleSlopeValue = textBoxRescaleSlope.Text;
                slopeValueIsOK = true;
                // Apply and OK stay disabled while any of the three flags is false.
                buttonApply.IsEnabled = (slopeValueIsOK && interceptValueIsOK && gammaValueIsOK);
                buttonOK.IsEnabled = buttonApply.IsEnabled;
            }

            // In case of any error it'll show the earlier value.
            catch (Exception)
            {
                // Writing Text raises TextChanged again, which then runs with the restored value.
                textBoxRescaleSlope.Text = rescaleSlopeValue;
                // Set caret index at the end
                textBoxRescaleSlope.CaretIndex = rescaleSlopeValue.Length;
            }
        }

        // Intercept value has been changed
        private void textBoxRescaleIntercept_TextChanged(object sender, TextChangedEventArgs e)
        {
            // PREVENT OF ENTERING NOT A NUMBERS LIKE 2,, -,, ETC
            // Minus one is the only wrong number. Will not allow it alone.
            if (String.Equals(textBoxRescaleIntercept.Text, String.Empty, StringComparison.CurrentCulture) ||
                String.Equals(textBoxRescaleIntercept.Text, "-", StringComparison.CurrentCulture))
            {
                // Same rule as for the slope: an empty or lone "-" intercept disables Apply and
                // OK.
                rescaleSlopeIntercept = textBoxRescaleIntercept.Text;
                interceptValueIsOK = false;
                buttonApply.IsEnabled = false;
                buttonOK.IsEnabled = buttonApply.IsEnabled;
                return;
            }

            // Store the slope value and try to calculate this value.
            try
            {
                Convert.ToDouble(textBoxRescaleIntercept.Text);
                rescaleSlopeIntercept = textBoxRescaleIntercept.Text;
                interceptValueIsOK = true;
                buttonApply.IsEnabled = (slopeValueIsOK && interceptValueIsOK && gammaValueIsOK);
                buttonOK.IsEnabled = buttonApply.IsEnabled;
            }

            // In case of any errore it'll show the earlier value.
            catch (Exception)
            {
                
                // Putting back the earlier text raises this handler again.
                textBoxRescaleIntercept.Text = rescaleSlopeIntercept;
                // Set caret index at the end
                textBoxRescaleIntercept.CaretIndex = rescaleSlopeIntercept.Length;
            }
        }

        // Value Of Center slider bar has been changed
        private void sliderCenter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The window is kept as whole numbers; the fractional part of the slider value is
            // truncated.
            currentDisplaySettings.VOI.Window.Center = (int)sliderCenter.Value;
            labelCurrentCenter.Content = (int)sliderCenter.Value;

            // The page is redrawn live only after setup, so each slider move repaints the owner
            // view.
            if (!initializingElements)
                UpdatePage();
        }

        // Value Of Width slider bar has been changed
        private void sliderWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            currentDisplaySettings.VOI.Window.Width = (int)sliderWidth.Value;
            labelCurrentWidth.Content = (int)sliderWidth.Value;

            if (!initializingElements)
                UpdatePage();
        }

        // Restore the window and rescale transform default parameters
        // calculted wiith Dicom tags.
        private void Reset_Executed(object sender, RoutedEventArgs e)
        {
            // Reset rereads the window and rescale values from the DICOM tags, dropping the edits
            // made in this dialog.
            ImGearMetadataHead head = targetPage.Metadata;

            // Display settings are recalculated only if metadata are loaded
            if (head.Child != null && head.Child is ImGearMetadataTree)
            {
                // Recalculate display settings 
                currentDisplaySettings.UpdateFromMetadata(head);
                currentDisplaySettings.UpdateDisplaySummaryLUT(targetPage.DIB);

                /* currentDisplaySettings will be partialy fille
                 * if there are no DICOM tags to read. 
                 * It will avoid of breaking the app */
                if (currentDisplaySettings.Modality == null)
                    currentDisplaySettings.Modality = new ImGearModalityTransform();

                // Without tags the window settings may lack a VOI transform, and the sliders would
                // then fail on it.
                if (currentDisplaySettings.VOI == null)
                {
                    currentDisplaySettings.SetAutoVOITransform(targetPage);
                }

                //reinitialize GUI with standart values
                InitGUIElements();
                // Update page viewer
                ownerPageView.Update();
            }
            // Runs whether or not metadata were found, so the current slider and text values are
            // pushed to the page either way.
            UpdatePage();
        }

        // Apply rescale transform parameters and windows level settings
        // to a page
        private void Apply_Executed(object sender, RoutedEventArgs e)
        {
            // Settings are already attached to the page, so Apply only redraws with the values now
            // shown.
            UpdatePage();
            ownerPageView.Update();
        }

        // Discard all the changes
        private void Cancel_Executed(object sender, RoutedEventArgs e)
        {
            // The original object goes back on the page; when the page had none, this puts null
            // back.
            targetPage.DICOMDisplaySettings = originalDisplaySettings;
            ownerPageView.Update();
            Close();
        }

        // Apply rescale transform parameters and windows level settings
        // to a page
        private void OK_Executed(object sender, RoutedEventArgs e)
        {
            // Live edits are already on the page, so OK only closes the dialog and keeps them.
            Close();
        }
        #endregion

        #region Service Functions

        // Rescale Transform formula is NewVal = SlopeValue * OldVal + InterceptValue
        // It returns rounded NewVal
        private int CalculateRescaledValue(int Val)
        {
            // Adding 0.5 and then truncating rounds up at .5 for positive results but not for
            // negative ones, e.g. -2.7 gives -2.
            return (int)(Val * currentDisplaySettings.Modality.Rescale.Slope +
                currentDisplaySettings.Modality.Rescale.Intercept + 0.5);
        }

        // Allow initialization of all the GUI elements depending on ginger display settings
        private void InitGUIElements()
        {
            // Turn initializing flag on to avoid of updating page when UI elements 
            // values are being changed
            initializingElements = true;

            //Rescaled center bar settings
            sliderCenter.Minimum = (rescaledMin - rescaledRange);
            // The center may lie a full range beyond either end, e.g. -1024..3071 with range 4096
            // gives -5120..7167.
            labelMinCenter.Content = sliderCenter.Minimum;
            sliderCenter.Maximum = (rescaledMax + rescaledRange);
            labelMaxCenter.Content = sliderCenter.Maximum;
            //Rescaled width bar settings
            sliderWidth.Minimum = 0;
            labelMinWidth.Content = sliderWidth.Minimum;
            // Width runs from 0 to twice the range, 8192 for a range of 4096.
            sliderWidth.Maximum = 2 * rescaledRange;
            labelMaxWidth.Content = sliderWidth.Maximum;

            // Calculating center and width values slider bars will be initialized with

            sliderCenter.Value = Math.Max(
                sliderCenter.Minimum,
                Math.Min(currentDisplaySettings.VOI.Window.Center, sliderCenter.Maximum));
            // Stored values are clamped to the slider bounds; the slider then writes the clamped
            // value back to VOI.
            sliderWidth.Value = Math.Max(
                sliderWidth.Minimum,
                Math.Min(currentDisplaySettings.VOI.Window.Width, sliderWidth.Maximum));


            // Setting these texts raises TextChanged, which sets the validity flags and the Apply
            // and OK buttons.
            textBoxRescaleSlope.Text = currentDisplaySettings.Modality.Rescale.Slope.ToString();
            textBoxRescaleIntercept.Text = currentDisplaySettings.Modality.Rescale.Intercept.ToString();

            // Allow "update" handlers to work
            initializingElements = false;
        }

        // Allow applying all the parameters chosen
        // to a page
        private void UpdatePage() 
        {
            // Read window level from the slider bars
            currentDisplaySettings.VOI.Window.Center = Convert.ToInt32(labelCurrentCenter.Content);
            // The labels are read instead of the sliders, so the values match the whole numbers
            // shown to the user.
            currentDisplaySettings.VOI.Window.Width = Convert.ToInt32(labelCurrentWidth.Content);

            // Read the rescale transform, catching JIC...
            try
            {
                // Parsed with the current culture. Text that fails to parse gives the fallback
                // below.
                currentDisplaySettings.Modality.Rescale.Slope = Convert.ToDouble(textBoxRescaleSlope.Text);
            }
            catch (FormatException)
            {
                // If we have got very strange number (e.x "-") Update will use 1
                currentDisplaySettings.Modality.Rescale.Slope = 1;
            }
            // A failed intercept parse falls back to 1, not 0, so the result is shifted by one.
            try
            {
                currentDisplaySettings.Modality.Rescale.Intercept = Convert.ToDouble(textBoxRescaleIntercept.Text);
            }
            catch (FormatException)
            {
                // If we have got very strange number (e.x "-") Update will use 1
                currentDisplaySettings.Modality.Rescale.Intercept = 1;
            }

            // Apply the settings.
            currentDisplaySettings.UpdateDisplaySummaryLUT(targetPage.DIB);
            // The page is assigned again so the view picks up the settings object attached to it.
            ownerPageView.Page = targetPage;
            ownerPageView.Update();
        }
        #endregion
    }
}
