using System;
using System.Windows.Controls;
using System.Windows;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

using IG = ImageGear.Core;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xaml;
using System.Windows.Media.TextFormatting;
using System.Globalization;
using System.Windows.Markup;
namespace A
{
	/// <summary>
	/// Popup text editor for a mark; closing hands the edited text to the add-text callback.
	/// </summary>
	internal class TextInteractionQuickEdit
	{
        #region Private Data

        /// <summary>
        /// Device-independent pixels per inch, also the fallback resolution when the image has
        /// none.
        /// </summary>
        private static float _90FInch = 96.0f;
        private static float _72FPoint = 72.0f;
        private Popup _popup;

		#endregion

        #region Public Properties

		public bool IsEditing 
		{ 
			get 
			{ 
				if(_popup == null) return false; 
				return _popup.IsOpen; 
			} 
		}
		
		#endregion

        private CustomPopupPlacement[] OnPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // Places the popup exactly at the target's origin with no axis preference.
            CustomPopupPlacement[] placementArray = { new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.None) };

            return placementArray;
        }

        private bool _queuedDelete;
		private void OnPopupClosing(object sender, EventArgs e)
		{
			// Clearing the flag first lets the popup-closed path run the full close instead of the
			// early-return branch.
			_queuedDelete = false;
			Close();
		}
		#region Private Methods

        // Define a helper to convert ImageGear RGBQUAD to a WPF SolidColorBrush.
        private static SolidColorBrush AsBrush(IG.IImGearRGBQuad color)
        {
            if (color == null)
            {
                return new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            }

            // Reserved is treated as transparency, so 0 gives fully opaque and 255 fully
            // transparent.
            return new SolidColorBrush(Color.FromArgb(
                (byte)(255 - color.Reserved), color.Red, color.Green, color.Blue));
        }

		public double ConvertMillimetersToPixels(double mm)
		{
			// Convert the millimeter value to two coordinates 
			// that represent the same length in pixels.
			IG.ImGearDoublePoint[] points = new IG.ImGearDoublePoint[2];
			points[0] = new ImGearDoublePoint();
			points[0].X = 0.0;
			points[0].Y = 0.0;
			points[1] = new ImGearDoublePoint();
			// Lengths below 1 are raised to 1 so the conversion never works on a zero span.
			points[1].X = Math.Max(mm, 1.0);
			points[1].Y = Math.Max(mm, 1.0);

			ConvertCoordinates(points);

			// Return the horizontal and vertical components of
			// the length in pixels. The larger component is the most accurate.
			return (int)Math.Max(Math.Max(Math.Abs(points[1].X - points[0].X), 
                                                Math.Abs(points[1].Y - points[0].Y)), 1.0);
		}

        #region Convert Coordinates
        private void ConvertCoordinates(IG.ImGearDoublePoint[] points)
        {
            _view.NF.ConvertCoordinates(
                                this._view as IImGearScrollableView,
                                ImGearCoordConvModes.DEVICE_TO_IMAGE,
                                points);
        }
        #endregion

        public float GetFontSizeInPoints(
			float fontSize, // point size of font
			float convertTo // units to which to convert the patterned line width
			)
		{
			float _fontSize = fontSize;

			// With PPM disabled the font size passes through unchanged.
			if (ImGearART.DisablePPM)
			{
				_fontSize = fontSize;
			}
			else
			{
				// Convert the font size from points to pixels.
				_fontSize = (float)((GetPPM() * fontSize / _72FPoint) + 0.5);

				// Convert the font size to DIB coordinates.
				// convert it to DIB coordinates.
				_fontSize = (float)ConvertMillimetersToPixels(_fontSize);

				// Convert the font size to the units of the mark.
				float ratio = convertTo / _90FInch;
				// A zero target unit would divide by zero, so the size is then left in pixels.
				if (ratio != 0)
				{
					_fontSize = _fontSize / ratio; // line width in units
				}
			}

			return _fontSize;
		}

		/// <summary>
		/// Falls back to 96 when there is no page or the image reports no positive resolution.
		/// </summary>
		internal int GetPPM()
		{
			if (this._view.NF != null)
			{
				if (this._view.NF.Page != null)
				{
                    int dpi = GetPPI(this._view.NF.Page.DIB);
                    if (dpi > 0)
                        return dpi;
                    else
                        return (int)_90FInch;
				}
			}

			return (int)_90FInch; // default if no image
		}

		internal static int GetPPI(IG.ImGearDIB dib)
		{
			IG.ImGearResolution resolution = (IG.ImGearResolution) dib.ImageResolution;
			resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
			// Uses the vertical resolution only, rounded to the nearest integer; a zero
			// denominator gives infinity or NaN before the cast.
			return (int)(((double)resolution.YNumerator / (double)resolution.YDenominator) + 0.50);
		}

		public void Close()
		{
			if(_queuedDelete)
			{
				// When the popup is closed (best example is clicking mouse into 
				// the image button calling close()
				// before the textbox LostFocus event, it is possible for
				// the LostFocus event to cause this to be called again
				// after the rest of the Close logic has run.  The
				// _queuedDelete flag keeps it from running through again.
				m_TextBox.Focus();
				// The flag is consumed here, so only one re-entrant call is absorbed.
				_queuedDelete = false;
				return;
			}
			if (_popup != null)
			{
				// Handlers are detached before closing the popup so closing it cannot re-enter
				// Close.
				m_TextBox.LostFocus -= new RoutedEventHandler(OnTextBoxLostFocus);
				_popup.Closed -= new EventHandler(OnPopupClosing);
				// The text is delivered before the text box reference is cleared below.
				m_AddTextHandler(m_TextBox.Text);
				_popup.IsOpen = false;

				_popup=null;
				m_TextBox = null;
				_view.ZF();

				_view.KF(true);
			}

		}

		static private Size GetFormattedTextSize(TextBox textBox)
		{
			Size size = new Size();

			// Create a formatted text field that will have the same
			// char spacing as the text in the text box.

			FormattedText tmp = new FormattedText(
				textBox.Text,
				System.Globalization.CultureInfo.CurrentUICulture,
				FlowDirection.LeftToRight,
				new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch),
				textBox.FontSize,
				textBox.Foreground);

			// Trailing spaces count toward width so the box does not shrink while typing them.
			size.Width = tmp.WidthIncludingTrailingWhitespace;
			size.Height = tmp.Height;

			return size;
		}
		#endregion

        private AIE m_TextBox;
        private YHE _editor;
        private System.Action<string> m_AddTextHandler;
        private ZHE _view;
		#region Private Callers
		private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			Close();
		}
		#endregion
    }
}
