/*
 * Manages an in-place popup editor for an ART text mark, along with the conversions needed to size
 * its font. EndEdit writes the box's text into the mark, raises a modify event, closes the popup
 * and returns focus and a redraw to the PageView. It is reached when the box loses focus, the
 * popup closes or the view updates, and the processors also call it directly. denyClose lets one
 * EndEdit call be refused by refocusing the box instead. FontSizeToDevice turns a point size into
 * device units from the image's vertical resolution and the display's coordinate mapping.
 */
using System;
using AW = ImageGear.ART.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using IG = ImageGear;
using ARTW= ImageGear.ART.Windows;
using System.Windows;
using IGWC = ImageGear.Windows.Controls;

namespace ImageGear.ART.Windows.Controls
{
    internal class TextEditor
    {
        /// <summary>
        /// 96 is the fallback when the image has no usable resolution; 72 is the number of points
        /// per inch that font sizes are measured in.
        /// </summary>
        private static float StandardDisplayDpi = 96.0f;
        private static float StandardImageDpi = 72.0f;

        // ============================================================
        // data
        // ============================================================
        private Popup popup;
        private ArtTextBox _box;
        private Annotator annotator;
        private ARTW.ImGearARTText _mark;
        /// <summary>
        /// One-shot flag: while it is set, the next EndEdit refocuses the box and clears the flag
        /// instead of closing.
        /// </summary>
        private bool denyClose;
        private IGWC.PageView _pageView;

        // ............................................................
        public bool IsActive { get { return popup == null ? false : popup.IsOpen; } }


        // ============================================================
        // ui events
        // ============================================================

        // ............................................
        private void View_Updated(object sender, EventArgs e)
        {
            // Clearing denyClose first means a view update ends the edit even when a close was
            // about to be refused.
            denyClose = false;
            EndEdit();
        }

        // ............................................
        private void popup_Closed(object sender, EventArgs e)
        {
            // Clearing denyClose first means a closed popup always ends the edit.
            denyClose = false;
            EndEdit();
        }

        // ............................................................
        private static SolidColorBrush BrushFromIGColor(IG.Core.IImGearRGBQuad color)          // color from color resource
        {
            // A null color gives fully transparent black. Otherwise alpha is 255 minus Reserved,
            // so a Reserved of 0 gives an opaque brush and 255 a transparent one.
            if (color == null)
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                    0,
                    0,
                    0,
                    0
                    ));
            }
            else
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                        (byte)(255 - color.Reserved),
                        color.Red,
                        color.Green,
                        color.Blue
                    ));
            }
        }


        // ............................................................
        public double ToDevice(double value)
        {
            // Converts the square from (0,0) to (v,v), with v at least 1, from logical to device
            // coordinates. It returns the larger side, truncated to an integer and not below 1;
            // e.g. if the display maps (12,12) to (24.6,24.6), the result is 24.
            ImageGear.Core.ImGearDoublePoint[] points = new ImageGear.Core.ImGearDoublePoint[2];

            points[0] = new ImageGear.Core.ImGearDoublePoint();
            points[0].X = (double)0;
            points[0].Y = (double)0;

            points[1] = new ImageGear.Core.ImGearDoublePoint();
            points[1].X = (double)Math.Max((double)(value), 1.0);
            points[1].Y = (double)Math.Max((double)(value), 1.0);

            this.ToDevice(points);
            return (int)(Math.Max(
                Math.Max(
                    Math.Abs((double)points[1].X - (double)points[0].X),
                    Math.Abs((double)points[1].Y - (double)points[0].Y)
                ), 1.0));
        }

        // ............................................
        private void ToDevice(ImageGear.Core.ImGearDoublePoint[] pt)
        {
            _pageView.Display.ConvertCoordinates(_pageView, ImageGear.Display.ImGearCoordConvModes.ART_CONV_COORD_LP2DP, pt);
        }


        // ............................................
        public float FontSizeToDevice(float fontSize, float destDpi)
        {
            float outSize = fontSize;
            if (ARTW.ImGearART.DisablePPM)
            {
                outSize = fontSize;
            }
            else
            {
                // With DisablePPM off, 12 pt on a 300 dpi image gives 12 × 300 / 72 + 0.5 = 50.5.
                // An identity mapping in ToDevice truncates that to 50, and a destDpi of 192
                // halves it to 25; a destDpi of 0 skips the division.
                outSize = (float)((float)GetScaleDPI() * fontSize / StandardImageDpi + 0.5);

                outSize = (float)ToDevice((double)outSize);

                float k = (float)(destDpi / 96.0);
                if (0.0 != k)
                    outSize /= k;
            }
            return (float)outSize;
        }

        // ............................................
        internal int GetScaleDPI()
        {
            // Uses the page image's vertical resolution in dots per inch, and falls back to 96
            // when there is no page or the resolution rounds to 0 or less.
            if (_pageView.Display != null &&
                _pageView.Display.Page != null)
            {
                int verticalResolution = GetYResolution(_pageView.Display.Page.DIB);
                if (verticalResolution > 0)
                    return verticalResolution;
                return (int)StandardDisplayDpi;
            }
            return (int)StandardDisplayDpi;
        }


        // ............................................
        internal static int GetYResolution(IG.Core.ImGearDIB dib)
        {
            // Converts the resolution to inches and rounds numerator over denominator to the
            // nearest integer; e.g. 599/2 gives 299.5 + 0.5, which becomes 300.
            IG.Core.ImGearResolution r = (IG.Core.ImGearResolution)dib.ImageResolution;
            r.ConvertUnits(IG.Core.ImGearResolutionUnits.INCHES);
            return (int)((double)r.YNumerator / (double)r.YDenominator + 0.5);
        }


        // ============================================================
        // functionality
        // ============================================================
        void txb_LostFocus(object sender, RoutedEventArgs e)
        {
            EndEdit();
        }

        // ............................................................
        public void EndEdit()
        {
            if (denyClose)
            {
                _box.Focus();
                denyClose = false;
                return;
            }
            if (popup != null)
            {
                // The handlers are detached before the popup is closed, so closing it here does
                // not re-enter EndEdit through popup_Closed.
                _box.LostFocus -= new RoutedEventHandler(txb_LostFocus);
                _pageView.Updated -= new EventHandler(View_Updated);
                popup.Closed -= new EventHandler(popup_Closed);

                // The text is committed and the modify event raised before the popup is closed and
                // the references are dropped.
                _mark.ActualText = _box.Text;
                this.annotator.FireModifyEvent(new AW.ModifyMarkEventArgs(_mark, AW.ModifyReason.TextEdit));

                popup.IsOpen = false;
                popup = null;
                _box = null;

                _pageView.Focus();
                _pageView.UpdateAnnotations(true);
            }
        }

        private static Size EstimateStringSize(TextBox textBox)
        {
            Size result = new Size();

            // Measures the text box's current text with the box's own font family, style, weight,
            // stretch and size, laid out left to right in the current UI culture.
            FormattedText ft = new FormattedText(
                textBox.Text,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    textBox.FontFamily,
                    textBox.FontStyle,
                    textBox.FontWeight,
                    textBox.FontStretch),
                textBox.FontSize,
                textBox.Foreground);

            result.Width = ft.Width;
            result.Height = ft.Height;

            return result;
        }
    }
}
