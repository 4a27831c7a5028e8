/*
 * Renders a popup text mark in WPF in one of two ways. When a page display is supplied, the page
 * is laid out centred on the mark's anchor and drawn into the parameters' canvas, with its
 * transparency colour knocked out when present. Otherwise, if the mark is visible, a bundled icon
 * image is centred on the anchor. In both modes an open, visible mark also draws its text dialog,
 * and the mark's rectangle is set from that dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
	internal class PopupTextRenderer : MarkShapeRenderer<ImGearARTPopupText, object>
	{
		public PopupTextRenderer(ImGearARTPopupText mark, ReferenceLayerContext host, G converter, ImGearPresentationPageDisplay pageDisplay) : base(mark, host, converter)
		{
			this.pageDisplay = pageDisplay;
		}

		/// <summary>
		/// The page display path runs even for a hidden mark; it handles visibility later by
		/// collapsing the display canvas.
		/// </summary>
		protected override object E(IList<UIElement> A)
		{
			if (this.pageDisplay != null)
			{
				this.DrawPageDisplay();
			}
			else if (base.Mark.Visible)
			{
				this.DrawIcon(A);
			}
			if (base.Mark.IsOpen && base.Mark.Visible)
			{
				ImGearARTText imGearARTText = base.Mark.CreateTextDialog();
				if (imGearARTText != null)
				{
					new TextMarkRenderer(imGearARTText, base.Parameters, base.Converter).FB(A);
					// Writing the dialog rectangle back to the mark lets PopupTextHitTester count
					// the mark's Bounds as a hit area while the mark is open.
					base.Mark.SetXYWH(imGearARTText.X, imGearARTText.Y, imGearARTText.Width, imGearARTText.Height);
				}
			}
			return null;
		}

		private void DrawIcon(IList<UIElement> A)
		{
			// A null stream draws nothing. OnLoad makes EndInit read the whole stream, so the
			// stream can be disposed when the using block ends.
			using (Stream stream = WpfMarkRenderer.J(RXD.B(811)))
			{
				if (stream != null)
				{
					BitmapImage bitmapImage = new BitmapImage();
					bitmapImage.BeginInit();
					bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
					bitmapImage.StreamSource = stream;
					bitmapImage.EndInit();
					System.Windows.Controls.Image image = new System.Windows.Controls.Image();
					image.Source = bitmapImage;
					image.Tag = typeof(ImGearARTPopupText).Name;
					IImGearPoint imGearPoint = base.Converter.K(new ImGearPoint(base.Mark.Bounds.Left + base.Mark.AnchorX, base.Mark.Bounds.Top + base.Mark.AnchorY));
					int pixelWidth = bitmapImage.PixelWidth;
					int pixelHeight = bitmapImage.PixelHeight;
					// Integer halving centres the icon, for example a 17-wide icon at anchor X 100
					// gets left 92.
					System.Windows.Controls.Canvas.SetLeft(image, (double)(imGearPoint.X - pixelWidth / 2));
					System.Windows.Controls.Canvas.SetTop(image, (double)(imGearPoint.Y - pixelHeight / 2));
					image.Width = (double)pixelWidth;
					image.Height = (double)pixelHeight;
					A.Add(image);
				}
			}
		}

		private void DrawPageDisplay()
		{
			IImGearPoint imGearPoint = base.Converter.K(new ImGearPoint(base.Mark.Bounds.Left + base.Mark.AnchorX, base.Mark.Bounds.Top + base.Mark.AnchorY));
			int width = this.pageDisplay.Page.DIB.Width;
			int height = this.pageDisplay.Page.DIB.Height;
			// Device and clip rectangles are identical and centred on the anchor; odd sizes lose a
			// pixel, for example width 101 at X 50 gives 0 to 100.
			this.pageDisplay.Layout.DeviceRect.Left = imGearPoint.X - width / 2;
			this.pageDisplay.Layout.DeviceRect.Top = imGearPoint.Y - height / 2;
			this.pageDisplay.Layout.DeviceRect.Right = imGearPoint.X + width / 2;
			this.pageDisplay.Layout.DeviceRect.Bottom = imGearPoint.Y + height / 2;
			this.pageDisplay.Layout.ClipRect.Left = imGearPoint.X - width / 2;
			this.pageDisplay.Layout.ClipRect.Top = imGearPoint.Y - height / 2;
			this.pageDisplay.Layout.ClipRect.Right = imGearPoint.X + width / 2;
			this.pageDisplay.Layout.ClipRect.Bottom = imGearPoint.Y + height / 2;
			this.pageDisplay.Layout.FitMode = ImGearFitModes.ACTUAL_SIZE;
			this.pageDisplay.Background.Mode = ImGearBackgroundModes.UNDER_IMAGE | ImGearBackgroundModes.BEYOND_IMAGE;
			ImGearRenderSettings imGearRenderSettings = new ImGearRenderSettings();
			// Raster pages take their scale settings from Parameters.L, and other pages get a
			// fresh ImGearNativeDisplayScaleSettings.
			if (this.pageDisplay.Page is ImGearRasterPage)
			{
				imGearRenderSettings.ImageScaleSettings = base.Parameters.L;
			}
			else
			{
				imGearRenderSettings.ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
			}
			imGearRenderSettings.DrawImage = true;
			// The canvas passed to DrawToCanvas is sized to the scrollable view's client rectangle
			// if there is one, otherwise to its parent canvas when that parent is a Canvas.
			if (base.Parameters.ScrollableView != null)
			{
				base.Parameters.K.Width = (double)base.Parameters.ScrollableView.ClientRectangle.Width;
				base.Parameters.K.Height = (double)base.Parameters.ScrollableView.ClientRectangle.Height;
			}
			else if (base.Parameters.K.Parent is System.Windows.Controls.Canvas)
			{
				System.Windows.Controls.Canvas parentCanvas = base.Parameters.K.Parent as System.Windows.Controls.Canvas;
				base.Parameters.K.Width = parentCanvas.Width;
				base.Parameters.K.Height = parentCanvas.Height;
			}
			this.pageDisplay.DrawToCanvas(base.Parameters.K, imGearRenderSettings);
			System.Windows.Controls.Canvas displayCanvas = WpfMarkRenderer.O(base.Parameters.K, ((ImGearPageDisplay)this.pageDisplay.InternalUseOnly()).Name);
			if (displayCanvas != null)
			{
				ImGearWpfDisplayScaleSettings imGearWpfDisplayScaleSettings = imGearRenderSettings.ImageScaleSettings as ImGearWpfDisplayScaleSettings;
				// The knockout runs only when the settings are not layout-only, the page has
				// transparency, and the first child of the display canvas is an Image. The
				// colour's alpha stays 0 because only R, G and B are set.
				if ((imGearWpfDisplayScaleSettings == null || !imGearWpfDisplayScaleSettings.UpdateLayoutOnly) && this.pageDisplay.Page.Transparency != null && displayCanvas.Children.Count > 0 && displayCanvas.Children[0] is System.Windows.Controls.Image)
				{
					System.Windows.Controls.Image image = displayCanvas.Children[0] as System.Windows.Controls.Image;
					System.Windows.Media.Color knockoutcolor = new System.Windows.Media.Color
					{
						R = this.pageDisplay.Page.Transparency.DisplayColor.Red,
						G = this.pageDisplay.Page.Transparency.DisplayColor.Green,
						B = this.pageDisplay.Page.Transparency.DisplayColor.Blue
					};
					new TransparentColorApplier(image, knockoutcolor).Apply();
				}
				displayCanvas.Visibility = (base.Mark.Visible ? Visibility.Visible : Visibility.Collapsed);
			}
		}

		/// <summary>
		/// When this is null, the renderer draws the icon instead of a page.
		/// </summary>
		private ImGearPresentationPageDisplay pageDisplay;
	}
}
