using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using ImageGear.Core;
using ImageGear.ART;

namespace ImageGear.Toolkit.Viewer
{
	/// <summary>
	/// This class adds highlighter mark support to ImGearWPFImageControl.
	/// </summary>
	class LXD : ShaderEffect
	{
		#region Static member variables

		private static string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
		private static PixelShader pixelShader = new PixelShader() { UriSource = new Uri(string.Format(@"pack://application:,,,/{0};component/Resources/LXD.ps", assemblyName)) };

		#endregion

		#region Constructor
        /// <summary>
        /// Creates a new LXD instance.
        /// </summary>
        public LXD() 
		{
			// All instances share one shader loaded from the assembly's resources.
			this.PixelShader             = LXD.pixelShader;
            // Pushes the initial sampler values to the shader so both inputs are bound from the
            // start.
            UpdateShaderValue(LXD.ImageBrushProperty);
            UpdateShaderValue(LXD.BackdropImageBrushProperty);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the input Brush behind the element that the effect is being applied to.
		/// </summary>
		public Brush ImageBrush
		{
			get
			{
				return (Brush)GetValue(ImageBrushProperty);
			}
			set
			{
				SetValue(ImageBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Brush that is used as a backdrop parameter in a two image effect.
		/// </summary>
		public Brush BackdropImageBrush
		{
			get
			{
				return (Brush)GetValue(BackdropImageBrushProperty);
			}
			set
			{
				SetValue(BackdropImageBrushProperty, value);
			}
		}

		#endregion

		/// <summary>
		/// Identifies the ImageBrush dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the ImageBrush dependency property.
		/// </returns>
		public static readonly DependencyProperty ImageBrushProperty =
			RegisterPixelShaderSamplerProperty("ImageBrush", typeof(LXD), 0);
		/// <summary>
		/// Identifies the BackdropImageBrush dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the BackdropImageBrush dependency property.
		/// </returns>
		public static readonly DependencyProperty BackdropImageBrushProperty =
			RegisterPixelShaderSamplerProperty("BackdropImageBrush", typeof(LXD), 1);

		#region Static helper methods

		/// <summary>
		/// Determines if the specified mark is a highlighter.
		/// </summary>
		/// <param name="mark">The mark to check.</param>
		/// <returns>True if the mark is a highlighter, False otherwise.</returns>
		internal static bool IsHighlighter(ImGearARTMark mark)
		{
			if (mark is ImGearARTRectangle)
				return ((ImGearARTRectangle)mark).IsHighlighter;
			if (mark is ImGearARTEllipse)
				return ((ImGearARTEllipse)mark).IsHighlighter;
			if (mark is ImGearARTLine)
				return ((ImGearARTLine)mark).IsHighlighter;
			if (mark is ImGearARTPolygon)
				return ((ImGearARTPolygon)mark).IsHighlighter;
			if (mark is ImGearARTPolyline)
				return ((ImGearARTPolyline)mark).IsHighlighter;

			// Mark types other than the five listed are never treated as highlighters.
			return false;
		}

		/// <summary>
		/// Gets the bitmap source of the specified rectangle region of the specified element.
		/// </summary>
		/// <param name="container">The container to use for rendering the specified element.</param>
		/// <param name="elem">The element to render.</param>
		/// <param name="backgroundColor">Background color</param>
		/// <returns>The bitmap source of the specified rectangle region of the specified element.</returns>
		internal ImageSource GetBackgroundImageSource(Canvas container, FrameworkElement elem, IImGearRGBQuad backgroundColor)
		{
			// With no background colour given, opaque white is used.
			Color color = backgroundColor != null ? Color.FromArgb(255, backgroundColor.Red, backgroundColor.Green, backgroundColor.Blue) : Color.FromArgb(255, 255, 255, 255);
			Brush oldBackground = container.Background;
			// The temporary solid background makes uncovered canvas areas render in the page
			// colour instead of staying transparent.
			container.Background = new SolidColorBrush(color);

			Int32Rect rectangle = GetModelBounds(container, elem);

			Visibility visibility = elem.Visibility;
			// The mark itself is hidden during the render so the capture shows only what lies
			// beneath it; visibility and background are restored right after rendering.
			elem.Visibility = Visibility.Hidden;

			double dpiX = 96;
			double dpiY = 96;
			// At 96 DPI one device pixel equals one WPF unit, so the model bounds can be used
			// directly as pixel coordinates.
			RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)container.Width, (int)container.Height, dpiX, dpiY, PixelFormats.Pbgra32);
			renderTarget.Render(container);

			container.Background = oldBackground;
			elem.Visibility = visibility;

			int width = (int)Math.Round(renderTarget.Width);
			int height = (int)Math.Round(renderTarget.Height);
			// When the mark's bounds lie wholly inside the render, a plain crop is enough;
			// otherwise each pixel is assembled by hand so parts outside the container can be
			// filled.
			if (rectangle.X >= 0 && rectangle.Y >= 0 && rectangle.X + rectangle.Width <= width && rectangle.Y + rectangle.Height <= height)
				return new CroppedBitmap(renderTarget, rectangle);

			byte[] row = new byte[width * 4];
			byte[] pixels = new byte[rectangle.Width * rectangle.Height * 4];
			int destination = 0;
			for (int y = 0; y < rectangle.Height; ++y)
			{
				// Rows outside the render keep the previous contents of the row buffer, but the
				// per-pixel bounds check below prevents those stale bytes from being used.
				if (rectangle.Y + y >= 0 && rectangle.Y + y < height)
					renderTarget.CopyPixels(new Int32Rect(0, rectangle.Y + y, width, 1), row, width * 4, 0);
				
				for (int x = 0; x < rectangle.Width; ++x)
				{
					// A source pixel is copied only when it lies inside the rendered bitmap and
					// its alpha is non-zero; transparent or out-of-range pixels take the opaque
					// background colour, so gaps around the page never show through as
					// transparency.
					if (rectangle.X + x >= 0 && rectangle.Y + y >= 0 && rectangle.X + x < width && rectangle.Y + y < height && row[(x + rectangle.X) * 4 + 3] != 0)
					{
						pixels[destination] = row[(x + rectangle.X) * 4 + 0];
						pixels[destination + 1] = row[(x + rectangle.X) * 4 + 1];
						pixels[destination + 2] = row[(x + rectangle.X) * 4 + 2];
						pixels[destination + 3] = row[(x + rectangle.X) * 4 + 3];
					}
					else
					{
						// Pbgra32 stores bytes in B, G, R, A order; with alpha 255 the
						// premultiplied values equal the plain colour channels.
						pixels[destination + 0] = color.B;
						pixels[destination + 1] = color.G;
						pixels[destination + 2] = color.R;
						pixels[destination + 3] = 255;
					}
					destination += 4;
				}
			}

			WriteableBitmap bitmap = new WriteableBitmap(rectangle.Width, rectangle.Height, renderTarget.DpiX, renderTarget.DpiY, PixelFormats.Pbgra32, null);
			bitmap.WritePixels(new Int32Rect(0, 0, rectangle.Width, rectangle.Height), pixels, 4 * rectangle.Width, 0);

			return bitmap;
		}

		/// <summary>
		/// Gets the model bounds of the image rendered in the specified container.
		/// </summary>
		/// <param name="container">The container used for rendering.</param>
		/// <param name="elem">The element to render.</param>
		/// <returns>The element model bounds.</returns>
		private Int32Rect GetModelBounds(Canvas container, FrameworkElement elem)
		{
			Rect modelBounds = VisualTreeHelper.GetDescendantBounds(elem);
			System.Windows.Vector modelPosition = VisualTreeHelper.GetOffset(elem);

			// Empty bounds mean the element has not been laid out yet; arranging the container at
			// its own size gives it real bounds and an offset.
			if (modelBounds == Rect.Empty)
			{
				container.Arrange(new Rect(0, 0, container.Width, container.Height));
				modelBounds = VisualTreeHelper.GetDescendantBounds(elem);
				modelPosition = VisualTreeHelper.GetOffset(elem);
			}

			// Size is rounded up and kept at least 1, so a 0.3 by 0 mark still yields a 1 by 1
			// rectangle and never an empty bitmap.
			return new Int32Rect((int)Math.Round(modelBounds.Left + modelPosition.X), (int)Math.Round(modelBounds.Top + modelPosition.Y), Math.Max((int)Math.Ceiling(modelBounds.Width), 1), Math.Max((int)Math.Ceiling(modelBounds.Height), 1));
		}

		#endregion
	}
}
