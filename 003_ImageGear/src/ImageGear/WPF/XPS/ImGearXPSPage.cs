#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Processing;

#endregion // Using directives

namespace ImageGear.WPF.XPS
{
	/// <summary>
	/// Specifies options for printing XPSDocument
	/// </summary>
	public sealed class ImGearXPSPrintOptions
	{
		#region Private data

		System.Printing.PrintQueue _printQueue;
		System.Printing.PrintTicket _printTicket;
		System.Windows.Controls.PageRange _pageRange;

		#endregion // Private data
		#region Private constructors

		// default constructor is not used
		private ImGearXPSPrintOptions()
		{
		}

		#endregion // Private constructors
		#region Public constructors

		/// <summary>
		/// Construct an ImGearXPSPrintOptions.
		/// </summary>
		public ImGearXPSPrintOptions(System.Printing.PrintQueue printQueue,
			System.Printing.PrintTicket printTicket,
			System.Windows.Controls.PageRange pageRange)
		{
			_printQueue = printQueue;
			_printTicket = printTicket;
			_pageRange = pageRange;
		}

		#endregion // Public constructors
		#region Public properties

		/// <summary>
		/// Gets PrintTicket of this ImGearXPSPrintOptions.
		/// </summary>
		public System.Printing.PrintTicket PrintTicket
		{
			get
			{
				return _printTicket;
			}
		}

		/// <summary>
		/// Gets PageRange of this ImGearXPSPrintOptions.
		/// </summary>
		public System.Windows.Controls.PageRange PageRange
		{
			get
			{
				return _pageRange;
			}
		}

		/// <summary>
		/// Gets PrintQueue of this ImGearXPSPrintOptions.
		/// </summary>
		public System.Printing.PrintQueue PrintQueue
		{
			get
			{
				return _printQueue;
			}
		}

		#endregion // Public properties
	}

	/// <summary>
	/// A class that represents a page in an XPS document.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		<i><b>XPS document</b></i> is a document in the XML Paper Specification format.
	/// 		The <b>Common Language Runtime (CLR)</b> namespace <b>System.Windows.Documents</b>
	/// 		provides the means for reading, writing, displaying and printing the content
	/// 		of XPS documents.
	/// 	</para>
	/// 	<para>
	/// 		An ImGearXPSPage provides the means to display the visual representation of a
	/// 		page of a XPS document, execute the vector operations on the visual representation
	/// 		of a page of a XPS document (including graphics, text, animation, and video)
	/// 		and rasterize the visual representation of a page of a XPS document to a bitmap.
	/// 	</para>
	/// 	<para>
	/// 		Important note: this class works with page of XPS document. ImGear provides also support
	/// 		of pages of FixedDocumentSequence. To work with a page of FixedDocumentSequence use
	/// 		the method <see cref="ImageGear.Formats.XPS.Option2Class.ImGearXPSReadParameters.AsPage"/>
	/// 		of the class <see cref="ImageGear.Formats.XPS.Option2Class.ImGearXPSReadParameters"/>.
	/// 	</para>
	/// </remarks>
	/// <example>
	/// See also <a href="topic:Topics/ImGearTopics.DeF_S.ExamplesWPF.ImGearEx_WriteReadXPSFile.html">Save a List of ImGearImage Objects in an XPS Document as Pages</a>,
	/// <a href="topic:Topics/ImGearTopics.DeF_S.ExamplesWPF.ImGearEx_WriteReadXPSFile.html">Read the Content of an XPS Document</a>,
	/// <a href="topic:Topics/ImGearTopics.DeF_S.ExamplesWPF.ImGearEx_ConvertAnyFormatToPagesInXPSDocumentEx.html">Convert Images of Any Format Supported by ImGear to pages in XPS document</a>.
	/// </example>
	/// <seealso cref="ImGearVectorPage"/>
	/// <seealso cref="ImageGear.Formats.XPS.Option2Class.ImGearXPSClient"/>
	/// <seealso cref="ImageGear.Formats.XPS.Option2Class.ImGearXPSReadParameters"/>
	/// <seealso cref="System.Windows.Documents"/>
	public class ImGearXPSPage : ImageGear.Core.ImGearVectorPage, ICloneable
	{
		#region Private data

		/// <summary>
		/// WPF fixed page
		/// </summary>
		internal XPSDocumentPage m_FixedPage;

		#endregion // Private data
		#region Constructors

		/// <summary>
		/// Construct an ImGearXPSPage from an existing WPF fixed page.
		/// </summary>
		/// <param name="fixedPage">Fixed page.</param>
		/// <param name="size">Page size.</param>
		internal ImGearXPSPage(FixedPage fixedPage, Size size)
		{
			// The DIB is sized from m_FixedPage.Size, so the page wrapper has to exist before
			// InitializeDIB runs.
			m_FixedPage = new XPSDocumentPage(fixedPage, size);
			InitializeDIB();
		}

		// default constructor is not allowed
		private ImGearXPSPage()
		{
		}

		#endregion // Constructors
		#region Internal methods

		// creates an ImGearXPSPage from the FixedDocumentSequence
		internal static ImGearXPSPage GetImGearXPSPage(FixedDocumentSequence fixedDocumentSequence, int pageNumber)
		{
			// The paginator returns DocumentPage.Missing rather than throwing for a page it cannot
			// supply, and callers receive null in that case.
			DocumentPage dpage = fixedDocumentSequence.DocumentPaginator.GetPage(pageNumber);
			if (dpage == DocumentPage.Missing)
				return null;
			return new ImGearXPSPage((System.Windows.Documents.FixedPage)dpage.Visual, dpage.Size);
		}

		~ImGearXPSPage()
		{
			m_FixedPage = null;
		}

		/// <summary>
		/// The crop is done in vector form: the visual is shifted so the crop origin sits at (0,0),
		/// and the page size is reduced to the crop size, which clips everything outside it.
		/// </summary>
		internal override void SetBounds(Palettes.IRectangleSource parameters)
		{
			// crop the content of the visual according to the crop rectangle
			// by changing the RenderTransform and the Size
			System.Windows.Rect cropRect = ImGearRectangleToRect(parameters.Bounds(), 1.0, 1.0);
			// TranslatePage changes the shared FixedPage's RenderTransform in place, so the shift
			// also affects every clone that shares this visual.
			TranslatePage(cropRect);
			// The page wrapper is rebuilt because its Size cannot be changed afterwards.
			// InitializeDIB then resizes the DIB to the new size.
			m_FixedPage = new XPSDocumentPage((System.Windows.Documents.FixedPage)m_FixedPage.Visual, cropRect.Size);
			InitializeDIB();
		}

		// converts IImGearRectangle to string
		private string RectangleToString(IImGearRectangle rectangle)
		{
			return string.Concat(new object[] { global::A.KLE.B(1799), rectangle.Left, global::A.KLE.B(1802), rectangle.Top, global::A.KLE.B(1802), rectangle.Width, global::A.KLE.B(1802), rectangle.Height, global::A.KLE.B(1805) });
		}

		// Create the 24 bit RGB DIB of the page size at 96 dpi
		private void InitializeDIB()
		{
			int[] bitsPerChannel = new int[] { 8, 8, 8 };
			// Page units are 1/96 inch, so at 96 dpi one unit becomes one pixel. Adding 0.5 rounds
			// to the nearest pixel: 816.4 gives 816, and 816.5 gives 817.
			int width = (int)(m_FixedPage.Size.Width + 0.5);
			int height = (int)(m_FixedPage.Size.Height + 0.5);
			// The DIB is 8 bits for each of the three RGB channels, and its size matches the page
			// size. Its resolution is set to 96 dpi so that pixel count and page units agree.
			base.VC = ImageGear.Core.ImGearDIB.M(width, height, new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.IGC_RGB), bitsPerChannel, false);
			base.DIB.ImageResolution.Units = (ImageGear.Core.ImGearResolutionUnits.INCHES);
			base.DIB.ImageResolution.XNumerator = 96;
			base.DIB.ImageResolution.XDenominator = 1;
			base.DIB.ImageResolution.YNumerator = 96;
			base.DIB.ImageResolution.YDenominator = 1;
		}

		/// <summary>
		/// Returns 'transformation matrix' corresponding to the <see cref="ImageGear.Core.ImGearOrientationModes">orientation modes</see>.
		/// </summary>
		/// <param name="orientationMode">Orintation mode.</param>
		/// <returns>Transformation matrix.</returns>
		Transform TransformFromOrientation(ImGearOrientationModes orientationMode)
		{

			// Only BOTTOM_RIGHT gives a transform here. Every other mode returns null, so callers
			// must handle null.
			switch (orientationMode)
			{
				case ImGearOrientationModes.BOTTOM_RIGHT:
					{
						// rotate 90 degrees
						return new RotateTransform(90.0);
					}

			}
			return null;
		}

		/// <summary>
		/// Return the size of the page according to the orientation.
		/// </summary>
		/// <param name="orientationMode">Orintation mode.</param>
		/// <returns>Size.</returns>
		Size SizeFromOrientation(ImGearOrientationModes orientationMode)
		{
			// Modes five to eight turn the page a quarter turn, so width and height trade places.
			// The other four keep the page size.
			switch (orientationMode)
			{
				case ImGearOrientationModes.RIGHT_BOTTOM: // seventh
				case ImGearOrientationModes.LEFT_TOP: // fifth
				case ImGearOrientationModes.LEFT_BOTTOM: // eighth
				case ImGearOrientationModes.RIGHT_TOP: // sixth
					return new Size(m_FixedPage.Size.Height, m_FixedPage.Size.Width);
				default:
					return m_FixedPage.Size;
			}
		}

		// Changes the orientation of the page
		void ChangeOrientation(ImGearOrientationModes orientation)
		{
			// Each case appends transforms to the visual's current RenderTransform, so repeated
			// calls build on each other. Callers that need the original must save it first, as CC
			// does.
			switch (orientation)
			{
				case ImGearOrientationModes.TOP_LEFT: // No change
					TranslateFlipTurn(false, false, 0.0);
					break;
				case ImGearOrientationModes.LEFT_TOP: // Mirror horizontally and Rotate 270
					TranslateFlipTurn(true, false, 270.0);
					break;
				case ImGearOrientationModes.RIGHT_TOP: // Rotate 90 degrees
					TranslateFlipTurn(false, false, 90.0);
					break;
				case ImGearOrientationModes.TOP_RIGHT: // Mirror horizontally
					TranslateFlipTurn(true, false, 0.0);
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT: // Mirror horizontally and vertically
					TranslateFlipTurn(true, true, 0.0);
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM: // Mirror horizontally and Rotate 90
					TranslateFlipTurn(true, false, 90.0);
					break;
				case ImGearOrientationModes.LEFT_BOTTOM: // Rotate 270 degrees
					TranslateFlipTurn(false, false, 270.0);
					break;
				case ImGearOrientationModes.BOTTOM_LEFT: // Mirror vertically
					TranslateFlipTurn(false, true, 0.0);
					break;
			}
		}

		// Move the content of the Visual to the point cropA.Location
		void TranslatePage(Rect cropA)
		{
			FixedPage visual = (FixedPage)m_FixedPage.Visual;

			TransformGroup newTransformGroup = new TransformGroup();
			// The existing transform goes first so that earlier crops and rotations still apply
			// before the new shift.
			newTransformGroup.Children.Add(visual.RenderTransform);
			newTransformGroup.Children.Add(new TranslateTransform(-cropA.Left, -cropA.Top));
			visual.RenderTransform = newTransformGroup;
		}

		// Apply combination of Mirror and Rotate in given order to the Visual stored in m_FixedPage
		void TranslateFlipTurn(bool mirrorHorizontally, bool mirrorVertically, double angelToRotate)
		{
			FixedPage visual = (FixedPage)m_FixedPage.Visual;
			// Only remainders of exactly 90, 180 or 270 add a rotation. Any other angle, including
			// 0 or -90, leaves only the mirror steps.
			double angle = angelToRotate % 360D;
			TransformGroup newTransformGroup = new TransformGroup();
			newTransformGroup.Children.Add(visual.RenderTransform);
			if (mirrorHorizontally)
			{
				// Flipping x moves the content to negative x. Translating by the width brings it
				// back into 0..Width.
				newTransformGroup.Children.Add(new ScaleTransform(-1.0, 1.0));
				newTransformGroup.Children.Add(new TranslateTransform(m_FixedPage.Size.Width, 0));
			}
			if (mirrorVertically)
			{
				// Flipping y moves the content to negative y. Translating by the height brings it
				// back into 0..Height.
				newTransformGroup.Children.Add(new ScaleTransform(1.0, -1.0));
				newTransformGroup.Children.Add(new TranslateTransform(0, m_FixedPage.Size.Height));
			}
			if (angle == 90.0)
			{
				// A 90 degree turn about the origin maps (x,y) to (-y,x), so the content ends up
				// in -Height..0 on x. Translating by Height moves it back into view.
				newTransformGroup.Children.Add(new RotateTransform(90.0));
				newTransformGroup.Children.Add(new TranslateTransform(m_FixedPage.Size.Height, 0));
			}
			if (angle == 180.0)
			{
				// Turning 180 degrees about the centre keeps the page inside its own bounds, so no
				// translate is needed.
				newTransformGroup.Children.Add(new RotateTransform(180.0, m_FixedPage.Size.Width / 2D, m_FixedPage.Size.Height / 2D));
			}
			if (angle == 270.0)
			{
				// A 270 degree turn maps (x,y) to (y,-x), so the content ends up in -Width..0 on
				// y. Translating by Width moves it back into view.
				newTransformGroup.Children.Add(new RotateTransform(270.0));
				newTransformGroup.Children.Add(new TranslateTransform(0, m_FixedPage.Size.Width));
			}
			visual.RenderTransform = newTransformGroup;
		}

		// Renders the page with the given orientation over a filled background
		// and passes the result to the destination
		internal override void ApplyOptions(Palettes.IRectangleProperties options)
		{
			A.IPageDrawParameters parameters = (A.IPageDrawParameters)options;
			// When a destination byte buffer is given, rendering goes through the buffer path
			// instead of the bitmap path below.
			if (parameters.Z != null)
			{
				DoImGearLeftRightTopBottom(parameters);
				return;
			}

			// resolution in dpi from pixels per meter
			int resolutionX = (int)(parameters.P.L / 39.37 + 0.5);
			int resolutionY = (int)(parameters.P.M / 39.37 + 0.5);
			RenderTargetBitmap target = new RenderTargetBitmap(parameters.R.Width, parameters.R.Height, resolutionX, resolutionY, PixelFormats.Default);

			// make a rectangle and fill it with the background color
			Rectangle backGround = new System.Windows.Shapes.Rectangle();
			SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(255, parameters.V, parameters.W, parameters.X));

			// keep the current transform of the visual to restore it later
			Visual visual = m_FixedPage.Visual;
			// ChangeOrientation adds to the live transform of the visual, so a frozen copy is
			// taken here and put back after rendering.
			Transform savedTransform = ((FixedPage)visual).RenderTransform.CloneCurrentValue();
			ChangeOrientation(parameters.T);

			VisualBrush visualBrush = new VisualBrush(visual);
			Rectangle pageContent = new System.Windows.Shapes.Rectangle();
			// Absolute units mean the Viewbox and Viewport are measured in page units, not in
			// fractions of the brush area.
			visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
			visualBrush.ViewportUnits = BrushMappingMode.Absolute;
			// The Viewbox covers the whole page after orientation, with the sides swapped for the
			// quarter-turn modes.
			visualBrush.Viewbox = new Rect(SizeFromOrientation(parameters.T));
			// The Viewport has to be in 96 dpi units. At 300 dpi the ratio is 0.32, so a 300 pixel
			// offset becomes 96 units.
			double xratio = 96.0 / resolutionX;
			double yratio = 96.0 / resolutionY;
			visualBrush.Viewport = ImGearRectangleToRect(parameters.Q, xratio, yratio);

			backGround.Fill = brush;
			pageContent.Fill = visualBrush;

			Size visualSize = new Size(parameters.R.Width, parameters.R.Height);
			// Shapes render only after Measure and Arrange, which is why both rectangles are laid
			// out at the target pixel size.
			backGround.Measure(visualSize);
			pageContent.Measure(visualSize);

			Rect pageRect = new Rect(new System.Windows.Point(0, 0), visualSize);
			backGround.Arrange(pageRect);
			pageContent.Arrange(pageRect);
			pageContent.UpdateLayout();
			backGround.UpdateLayout();

			// make a merged visual
			target.Render(backGround);
			target.Render(pageContent);

			// The stride assumes 4 bytes per pixel, which matches the 32 bit output of a
			// RenderTargetBitmap. Format32bppRgb ignores the fourth byte.
			byte[] pixels = new byte[target.PixelWidth * 4 * target.PixelHeight];
			target.CopyPixels(pixels, target.PixelWidth * 4, 0);

			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(target.PixelWidth, target.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
			{
				System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, target.PixelWidth, target.PixelHeight),
					System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
				bitmap.UnlockBits(bitmapData);
				bitmap.SetResolution((float)resolutionX, (float)resolutionY);
				parameters.P.N(bitmap, 0, 0);
			}

			((FixedPage)visual).RenderTransform = savedTransform;
		}

		internal override void SetResolution(Palettes.IFloatProperties parameters)
		{
			Size newSize = m_FixedPage.Size;
			// Any angle that is not a multiple of 180 is treated as a quarter turn, so the sides
			// swap.
			if (parameters.Resolution() % 180.0 != 0.0)
			{
				double d = newSize.Width;
				newSize.Width = newSize.Height;
				newSize.Height = d;
			}
			// This runs before the wrapper is rebuilt because TranslateFlipTurn uses the old size
			// for its shifts. For 90 degrees it shifts by the old height.
			TranslateFlipTurn(false, false, parameters.Resolution());
			m_FixedPage = new XPSDocumentPage((System.Windows.Documents.FixedPage)m_FixedPage.Visual, newSize);
			InitializeDIB();
		}
		
		// What the page does itself: crop (SetBounds), rotate (SetResolution), flip (its orientation, honoured when
		// drawn) and thumbnails (through Rasterize); it is not resized.
		internal override Palettes.Permissions Capabilities()
		{
			return Palettes.Permissions.Crop | Palettes.Permissions.Rotate | Palettes.Permissions.Flip | Palettes.Permissions.Thumbnail;
		}

		internal override A.EEB LC
		{
			get
			{ 
				// Vector XPS Page
				return (A.EEB)783;
			}
		}

		#endregion // Internal methods
		#region Overriden methods

		/// <overloads>
		///<summary>
		/// Rasterizes this XPS page to raster.
		/// </summary>
		/// </overloads>
		///<summary>
		/// Rasterizes this page to raster page.
		/// </summary>
		///<returns>
		/// An ImGearRasterPage object.
		///</returns>
		///<remarks>
		/// The resolution is taken from the parameters of the XPS filter of ImGearFileFormats.
		///</remarks>
		public override ImageGear.Core.ImGearRasterPage Rasterize()
		{
			int resolutionX = (int)ImGearFileFormats.Filters.Get(ImGearFormats.XPS).Parameters.GetByName(global::A.KLE.B(1688)).Value;
			int resolutionY = (int)ImGearFileFormats.Filters.Get(ImGearFormats.XPS).Parameters.GetByName(global::A.KLE.B(1711)).Value;
			double ratioX = resolutionX / 96.0;
			double ratioY = resolutionY / 96.0;
			return Rasterize(ratioX, ratioY, resolutionX, resolutionY);
		}

		/// <summary>
		/// Rasterizes this XPS page to raster.
		/// </summary>
		/// <param name="bitDepth">Bit depth.</param>
		/// <param name="resolutionX">Horizontal resolution in dpi.</param>
		/// <param name="resolutionY">Vertical resolution in dpi.</param>
		/// <returns>An ImGearRasterPage object.</returns>
		public override ImageGear.Core.ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
		{
			// calculate resolution
			double ratioX = resolutionX / 96.0;
			double ratioY = resolutionY / 96.0;
			return Rasterize(ratioX, ratioY, resolutionX, resolutionY);
		}

		// Rasterize the XPS Page to ImGearRasterPageObject
		internal override ImGearRasterPage RasterizeAt(int bitDepth, double ratioX, double ratioY)
		{
			// The dpi is recovered from the ratio and truncated. A ratio of 3.125 gives 300 dpi.
			return Rasterize(ratioX, ratioY, (int)(ratioX * 96), (int)(ratioY * 96));
		}

		// Converts the rectangle to Rect applying the ratios
		private Rect ImGearRectangleToRect(IImGearRectangle rectangle, double ratioX, double ratioY)
		{
			// Each coordinate goes through float before being scaled, so very large values lose
			// precision.
			return new System.Windows.Rect((float)rectangle.Left * ratioX, (float)rectangle.Top * ratioY, (float)rectangle.Width * ratioX, (float)rectangle.Height * ratioY);
		}

		/// <summary>
		/// This renders the oriented page at 96 dpi and writes the overlap of the two rectangles
		/// into the caller's byte buffer as 3-byte pixels in bottom-up row order.
		/// </summary>
		void DoImGearLeftRightTopBottom(A.IPageDrawParameters parameters)
		{
			// prepare size 
			Size visualSize = new Size((double)parameters.Q.Width, (double)parameters.Q.Height);
			// For quarter-turn modes the rendered area takes the page rectangle's sides swapped.
			visualSize = SizeFromOrientation(parameters.T, visualSize);

			// make a rectangle filled with the page
			Rect pageRect = new Rect(new System.Windows.Point(0, 0), visualSize);
			Rectangle pageBackground = new System.Windows.Shapes.Rectangle();
			pageBackground.Stretch = System.Windows.Media.Stretch.Fill;
			VisualBrush visualBrush = new VisualBrush(m_FixedPage.Visual);
			pageBackground.Fill = visualBrush;
			pageBackground.RenderTransform = ChangeOrientation(parameters.T, visualSize);
			// The clip keeps the mirrored or rotated content from drawing outside the page
			// rectangle.
			pageBackground.Clip = new RectangleGeometry(pageRect);
			pageBackground.Width = visualSize.Width;
			pageBackground.Height = visualSize.Height;
			pageBackground.Measure(visualSize);
			pageBackground.Arrange(pageRect);
			pageBackground.UpdateLayout();

			// When the page rectangle starts before the other rectangle, its content is shifted
			// back by the difference. This makes the overlap begin at the render origin.
			if (parameters.Q.Left < parameters.R.Left)
			{
				TranslateTransform move = new TranslateTransform(parameters.Q.Left - parameters.R.Left, 0);
				((TransformGroup)pageBackground.RenderTransform).Children.Add(move);
			}
			if (parameters.Q.Top < parameters.R.Top)
			{
				TranslateTransform move = new TranslateTransform(0, parameters.Q.Top - parameters.R.Top);
				((TransformGroup)pageBackground.RenderTransform).Children.Add(move);
			}

			// calculate rectangle to canvas intersection
			ImGearRectangle rectToCanvasIntersection = new ImGearRectangle(parameters.R);
			rectToCanvasIntersection.Intersect(parameters.Q);

			// save the page to the destination
			RenderTargetBitmap target = new RenderTargetBitmap(rectToCanvasIntersection.Width, rectToCanvasIntersection.Height, 96, 96, PixelFormats.Pbgra32);
			// make a merged visual
			target.Render(pageBackground);
			// Freezing the bitmap makes it read-only before the pixels are copied out.
			target.Freeze();

			int width = target.PixelWidth;
			int height = target.PixelHeight;
			byte[] destPixels = parameters.Z;

			byte[] sourcePixels = new byte[width * 4];
			int inputBitDepth = parameters.BB;

			int destCurrByte = parameters.AB;

			// + binds tighter than &, so this rounds the row bit count up to a multiple of 32 and
			// then converts it to bytes. Width 10 at 24 bits gives (240+31)&~31 = 256 bits, which
			// is 32 bytes.
			int destStrideAllign32 = (width * inputBitDepth + 31 & ~31) >> 3;

			// Copying starts at the last rendered row because the destination rows are stored
			// bottom-up.
			Int32Rect source = new Int32Rect(0, height - 1, width, 1);
			// copy the rendered rows bottom-up into the destination pixels
			while (source.Y >= 0)
			{
				target.CopyPixels(source, sourcePixels, width * 4, 0);
				for (int x = 0; x < width; x++)
				{
					// Each source pixel is four bytes (B,G,R,A). Only the first three bytes are
					// stored, so alpha is dropped.
					destPixels[destCurrByte + x * 3] = sourcePixels[x * 4];
					destPixels[destCurrByte + x * 3 + 1] = sourcePixels[x * 4 + 1];
					destPixels[destCurrByte + x * 3 + 2] = sourcePixels[x * 4 + 2];
				}
				destCurrByte += destStrideAllign32;
				source.Y--;
			}
		}

		// Returns the size according to the orientation
		static Size SizeFromOrientation(ImGearOrientationModes orientation, Size visualSize)
		{
			switch (orientation)
			{
				case ImGearOrientationModes.RIGHT_BOTTOM: // seventh
				case ImGearOrientationModes.LEFT_TOP: // fifth
				case ImGearOrientationModes.LEFT_BOTTOM: // eighth
				case ImGearOrientationModes.RIGHT_TOP: // sixth
					return new Size(visualSize.Height, visualSize.Width);
				default:
					return visualSize;
			}
		}

		// Returns the transformation corresponding to the orientation
		static TransformGroup ChangeOrientation(ImGearOrientationModes orientation, Size size)
		{
			bool mirrorHorizontally = false, mirrorVertically = false;
			double angelToRotate = 0.0;

			switch (orientation)
			{
				case ImGearOrientationModes.LEFT_TOP: // Mirror horizontally and Rotate 270
					mirrorHorizontally = true;
					angelToRotate = 270.0;
					break;
				case ImGearOrientationModes.RIGHT_TOP: // Rotate 90 degrees
					angelToRotate = 90.0;
					break;
				case ImGearOrientationModes.TOP_RIGHT: // Mirror horizontally
					mirrorHorizontally = true;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT: // Mirror horizontally and vertically
					mirrorHorizontally = true;
					mirrorVertically = true;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM: // Mirror horizontally and Rotate 90
					mirrorHorizontally = true;
					angelToRotate = 90.0;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM: // Rotate 270 degrees
					angelToRotate = 270.0;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT: // Mirror vertically
					mirrorVertically = true;
					break;
				case ImGearOrientationModes.TOP_LEFT: // No change
					break;
			}
			return TranslateFlipTurn(mirrorHorizontally, mirrorVertically, angelToRotate, size.Width, size.Height);
		}

		// Builds a combination of Mirror and Rotate in given order
		static TransformGroup TranslateFlipTurn(bool mirrorHorizontally, bool mirrorVertically,
			double angelToRotate, double width, double height)
		{
			// As in the instance version, only exact remainders of 90, 180 or 270 rotate. The
			// shifts use the size that was passed in.
			double angle = angelToRotate % 360D;
			TransformGroup newTransformGroup = new TransformGroup();

			if (mirrorHorizontally)
			{
				newTransformGroup.Children.Add(new ScaleTransform(-1.0, 1.0));
				newTransformGroup.Children.Add(new TranslateTransform(width, 0));
			}
			if (mirrorVertically)
			{
				newTransformGroup.Children.Add(new ScaleTransform(1.0, -1.0));
				newTransformGroup.Children.Add(new TranslateTransform(0, height));
			}
			if (angle == 90.0)
			{
				newTransformGroup.Children.Add(new RotateTransform(90.0));
				newTransformGroup.Children.Add(new TranslateTransform(height, 0));
			}
			if (angle == 180.0)
			{
				newTransformGroup.Children.Add(new RotateTransform(180.0, width / 2.0, height / 2.0));
			}
			if (angle == 270.0)
			{
				newTransformGroup.Children.Add(new RotateTransform(270.0));
				newTransformGroup.Children.Add(new TranslateTransform(0, width));
			}
			return newTransformGroup;
		}

		#endregion // Overriden methods

		#region Private methods

		// WPF's DocumentPage for a fixed page with the given size
		internal class XPSDocumentPage : DocumentPage
		{
			/// <summary>
			/// Empty bleed and content boxes mean that only the page size describes the page.
			/// </summary>
			internal XPSDocumentPage(FixedPage page, Size size)
				: base(page, size, System.Windows.Rect.Empty, System.Windows.Rect.Empty)
			{
			}
		}

		// rasterize XPS page to ImageGearRasterPageObject using ratio
		// 96 dpi equal ratio = 1:1
		ImageGear.Core.ImGearRasterPage Rasterize(double xRatio, double yRatio, int resX, int resY)
		{
			// The pixel size is the page size times the ratio, truncated. An 816-unit width at 300
			// dpi gives 2550 pixels.
			System.Windows.Media.Imaging.RenderTargetBitmap target =
				new System.Windows.Media.Imaging.RenderTargetBitmap(
				(int)(m_FixedPage.Size.Width * xRatio),
				(int)(m_FixedPage.Size.Height * yRatio),
				resX, resY,
				System.Windows.Media.PixelFormats.Default);

			// make a merged visual
			Rectangle backGround = new System.Windows.Shapes.Rectangle();
			VisualBrush visualBrush = new VisualBrush(m_FixedPage.Visual);
			visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
			// The Viewbox is set to the whole page so that the page fills the rectangle exactly.
			visualBrush.Viewbox = new Rect(m_FixedPage.Size);
			backGround.Fill = visualBrush;

			Size visualSize = new Size(m_FixedPage.Size.Width, m_FixedPage.Size.Height);

			backGround.Measure(visualSize);

			Rect pageRect = new Rect(0, 0, m_FixedPage.Size.Width, m_FixedPage.Size.Height);
			backGround.Arrange(pageRect);
			backGround.UpdateLayout();

			target.Render(backGround);

			// convert to ImGearRasterPage
			BitmapSourceConversion.ImGearBitmapSourceConverter cnv =
				new BitmapSourceConversion.ImGearBitmapSourceConverter();
			return (ImGearRasterPage)cnv.ImGearPageFromBitmapSource(target);
		}

		#endregion // Private methods
		#region ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		///<summary>
		/// Creates and returns a copy of this ImGearXPSPage.
		///</summary>
		///<returns>
		/// The ImGearXPSPage, object.
		///</returns>
		///<remarks>
		/// The new object shares the fixed page of the current object and gets a new DIB.
		///</remarks>
		///
		///<example>
		/// See also <a href="topic:Topics/ImGearTopics.DeF_S.ExamplesWPF.ImGearEx_ConvertAnyFormatToPagesInXPSDocumentEx.html">Convert Images of Any Format Supported by ImGear to pages in XPS document</a>.
		///</example>
		public override ImageGear.Core.ImGearPage Clone()
		{
			// The clone shares the same FixedPage visual. Transforms that crop, rotate or orient
			// one page therefore also change the visual seen by the other.
			return new ImGearXPSPage((System.Windows.Documents.FixedPage)m_FixedPage.Visual, m_FixedPage.Size);
		}

		///<summary>
		/// Define print options.
		///</summary>
		///<param name="printOptions">ImGearXPSPrintOptions parameters.</param>
		///<remarks>
		/// This method is reserved for internal use.
		///</remarks>
		void SetPrintOptions(ImGearXPSPrintOptions printOptions)
		{
		}

		#endregion // ICloneable Members
	}
}
