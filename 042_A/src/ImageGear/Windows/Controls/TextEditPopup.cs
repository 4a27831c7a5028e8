/*
 * In-place text editor for text and popup-text marks. A WPF Popup holding a text box is laid over
 * the mark's bounds in view coordinates, styled with the mark's colours and focused. The typed
 * text is written back through a callback when the text box loses focus or the popup closes.
 * CommitAndClose then detaches both handlers, closes the popup and drops its references, so the
 * commit runs once. The class also converts lengths from display to image units and scales a point
 * size to image pixels using the page's vertical DPI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using A;

namespace ImageGear.Windows.Controls
{
    internal class TextEditPopup
    {
        private Popup popup; // popup
        private ExtendedTextBox textBox; // textbox
        private AnnotationToolManager editedMark;
        /// <summary>
        /// Set by the public constructors to a delegate that assigns the edited string to the
        /// mark's Text.
        /// </summary>
        private System.Action<string> applyText;
        /// <summary>
        /// When set, the next CommitAndClose refocuses the text box and clears the flag instead of
        /// committing.
        /// </summary>
        private bool refocusPending;
        private AnnotatorView view;

        private static float DisplayPpi = 96; // Display PPI
        private static float PrintPpi = 72; // Print PPI

        /// <summary>Opens the editor over a text mark; what is typed becomes the mark's text.</summary>
        public TextEditPopup(AnnotationToolManager manager, ImGearARTText mark, AnnotatorView view, ImGearARTPage page)
            : this(manager, view, mark, mark.Text, mark.TextColor, mark.FillColor, delegate(string text) { mark.Text = text; })
        {
        }

        /// <summary>Opens the editor over a popup text mark; what is typed becomes the mark's text.</summary>
        public TextEditPopup(AnnotationToolManager manager, ImGearARTPopupText mark, AnnotatorView view, ImGearARTPage page)
            : this(manager, view, mark, mark.Text, mark.TextColor, mark.FillColor, delegate(string text) { mark.Text = text; })
        {
        }

        // Places a text box over the mark's bounds (converted to the view) in a popup, and focuses it.
        private TextEditPopup(AnnotationToolManager manager, AnnotatorView view, ImGearARTMark mark, string text, IImGearRGBQuad textColor, IImGearRGBQuad fillColor, System.Action<string> applyText)
        {
            this.editedMark = manager;
            this.view = view;
            this.applyText = applyText;

            ImGearRectangle bounds = mark.Bounds;
            ImGearPoint[] corners = new ImGearPoint[] { new ImGearPoint(bounds.Left, bounds.Top), new ImGearPoint(bounds.Right, bounds.Bottom) };
            // Without view.NF, the image corners are used as device coordinates unchanged.
            if (view.NF != null)
            {
                view.NF.ConvertCoordinates((IImGearScrollableView)view, ImGearCoordConvModes.IMAGE_TO_DEVICE, corners);
            }

            this.textBox = new ExtendedTextBox(true);
            this.textBox.Text = text ?? string.Empty;
            this.textBox.AcceptsReturn = true;
            this.textBox.TextWrapping = TextWrapping.Wrap;
            this.textBox.Foreground = ToBrush(textColor);
            this.textBox.Background = ToBrush(fillColor);
            // The box size is the absolute span of the two converted corners, at least 1, so a
            // zero-size mark still gives a visible box.
            this.textBox.Width = System.Math.Max(System.Math.Abs(corners[1].X - corners[0].X), 1);
            this.textBox.Height = System.Math.Max(System.Math.Abs(corners[1].Y - corners[0].Y), 1);

            this.popup = new Popup();
            this.popup.Child = this.textBox;
            this.popup.PlacementTarget = view;
            // PlacePopup puts the popup at (0,0) relative to the view, so HorizontalOffset and
            // VerticalOffset alone set its position: the upper-left of the two corners.
            this.popup.Placement = PlacementMode.Custom;
            this.popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(PlacePopup);
            this.popup.HorizontalOffset = System.Math.Min(corners[0].X, corners[1].X);
            this.popup.VerticalOffset = System.Math.Min(corners[0].Y, corners[1].Y);
            // StaysOpen stops clicks outside from closing the popup; leaving the text box commits
            // through LostFocus instead.
            this.popup.StaysOpen = true;
            // Both handlers are attached before IsOpen is set, so a close or a focus loss right
            // after opening still commits.
            this.popup.Closed += new System.EventHandler(OnPopupClosed);
            this.textBox.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
            this.popup.IsOpen = true;
            this.textBox.Focus();
        }

        public bool IsOpen
        {
            get
            {
                // popup is null once CommitAndClose has run, so the editor then reports itself
                // closed.
                if (this.popup == null)
                    return false;

                return this.popup.IsOpen;
            }
        }

        private CustomPopupPlacement[] PlacePopup(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            // Custom popup placement for WPF Popup
            return new CustomPopupPlacement[]
            {
                new CustomPopupPlacement(new System.Windows.Point(0,0), PopupPrimaryAxis.None)
            };
        }

        private void OnPopupClosed(object sender, System.EventArgs e)
        {
            // The flag is cleared first, so closing the popup always commits instead of
            // refocusing.
            refocusPending = false;
            CommitAndClose();
        }

        private static SolidColorBrush ToBrush(IImGearRGBQuad color)
        {
            // A null colour gives a fully transparent brush.
            if (color == null)
                return new SolidColorBrush(Color.FromArgb(0,0,0,0));

            // Alpha is 255 minus Reserved, so Reserved 0 is opaque and 255 is fully transparent.
            return new SolidColorBrush(Color.FromArgb((byte)(255 - color.Reserved), color.Red, color.Green, color.Blue));
        }

        /// <summary>
        /// Converts (0,0) and (L,L), with L at least 1, from display to image coordinates and takes
        /// the larger axis span, truncated to a whole number and at least 1. For example, if one
        /// image pixel spans two device pixels, a length of 20 gives 10.
        /// </summary>
        public double DisplayToImageLength(double length)
        {
            ImGearDoublePoint[] imGearDoublePointArray = new ImGearDoublePoint[2];
            imGearDoublePointArray[0] = new ImGearDoublePoint();
            imGearDoublePointArray[0].X = 0.0;
            imGearDoublePointArray[0].Y = 0.0;
            imGearDoublePointArray[1] = new ImGearDoublePoint();
            imGearDoublePointArray[1].X = System.Math.Max(length, 1.0);
            imGearDoublePointArray[1].Y = System.Math.Max(length, 1.0);
            DisplayToImage(imGearDoublePointArray);
            return (int)System.Math.Max(System.Math.Max(System.Math.Abs(imGearDoublePointArray[1].X - imGearDoublePointArray[0].X), System.Math.Abs(imGearDoublePointArray[1].Y - imGearDoublePointArray[0].Y)), 1);
        }

        private void DisplayToImage(ImGearDoublePoint[] points)
        {
           // Relies on view.NF being set; the points are converted in place.
           view.NF.ConvertCoordinates((IImGearScrollableView)view, ImGearCoordConvModes.DEVICE_TO_IMAGE, points);
        }

        /// <summary>
        /// With DisablePPM the size is returned unchanged. Otherwise points become pixels at the
        /// page DPI (dpi × size / 72, plus 0.5), that length is converted from display to image
        /// units, and the result is divided by resolution / 96 unless that ratio is zero. For
        /// example, 300 dpi and size 12 give 50.5 before the conversion.
        /// </summary>
        public float ScaleFontSize(float fontSize, float resolution)
        {
            float num = fontSize;

            if (ImGearART.DisablePPM)
            {
                num = fontSize;
            }
            else
            {
                num = (float)(GetPageDpi() * fontSize / PrintPpi + 0.5);
                num = (float)DisplayToImageLength((double)num);
                float tstPDF = resolution / DisplayPpi;
                if (0.0 != tstPDF)
                {
                    num /= tstPDF;
                }
            }

            return num;
        }

        internal int GetPageDpi()
        {
            // Falls back to 96 when view.NF is missing, when it has no page, or when the page's
            // vertical DPI is not positive.
            if (view.NF != null)
            {
                if (view.NF.Page != null)
                {
                    int dpi = GetVerticalDpi(view.NF.Page.DIB);
                    if (dpi > 0)
                        return dpi;

                    return (int)DisplayPpi;
                }
            }

            return (int)DisplayPpi;
        }

        internal static int GetVerticalDpi(ImGearDIB dib)
        {
            // Converts the resolution to inches, then rounds Y numerator over Y denominator to the
            // nearest whole number; for example, 601/2 gives 301.
            ImGearResolution hV = (ImGearResolution)dib.ImageResolution;
            hV.ConvertUnits(ImGearResolutionUnits.INCH);
            return (int)((double)hV.YNumerator / (double)hV.YDenominator + 0.5);
        }

        private void OnTextBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CommitAndClose();
        }

        public void CommitAndClose()
        {
            // Editing continues: focus goes back to the text box and nothing is committed on this
            // call.
            if (refocusPending)
            {
                textBox.Focus();
                refocusPending = false;
                return;
            }

            if (popup != null)
            {
                // Both handlers are removed first, because setting IsOpen to false raises Closed,
                // which would otherwise call back into this method.
                textBox.LostFocus -= new RoutedEventHandler(OnTextBoxLostFocus);
                popup.Closed -= new System.EventHandler(OnPopupClosed);
                // The text is applied while textBox is still referenced. Nulling popup afterwards
                // makes any later call skip this block.
                applyText(textBox.Text);
                popup.IsOpen = false;
                popup = null;
                textBox = null;
                view.ZF();
                view.KF(true);
            }
        }

        /// <summary>
        /// Measures the text with the text box's font family, style, weight, stretch and size in
        /// the current UI culture; the width includes trailing spaces.
        /// </summary>
        private static Size MeasureText(TextBox textBox)
        {
            Size size = default(Size);
            FormattedText formattedText = new FormattedText(textBox.Text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch), textBox.FontSize, textBox.Foreground);
            size.Width = formattedText.WidthIncludingTrailingWhitespace;
            size.Height = formattedText.Height;
            return size;
        }
    }
}
